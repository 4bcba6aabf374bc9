/*
 * User control whose only code-behind loads its XAML layout.
 */
using System.Windows.Controls;
using System.Windows;

namespace JalmeNo.Views
{
    public partial class WriteView : UserControl
    {
        public WriteView()
        {
            this.InitializeComponent();
        }
    }
}
