/*
 * The main window; when it starts closing, it calls the view model locator's cleanup, which
 * disposes the serial port service.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using JalmeNo.ViewModels;

namespace JalmeNo
{
    public partial class MainView : Window
    {
        public MainView()
        {
            InitializeComponent();
            this.Closing += (s, e) => ViewModelLocator.Cleanup();
        }
    }
}
