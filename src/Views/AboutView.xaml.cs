/*
 * Code-behind of the about window; it only loads the window's markup.
 */
using System.Windows;

namespace JalmeNo.Views
{
    public partial class AboutView : Window
    {
        public AboutView()
        {
            this.InitializeComponent();
        }
    }
}
