using System.Diagnostics;
using System.Reflection;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace JalmeNo.ViewModels
{
    public class AboutViewModel : ViewModelBase
    {
        public AboutViewModel()
        {
            MailToCommand = new RelayCommand(MailToExecute);
        }

        public string Version
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        public string Copyright
        {
            get { return Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright; }
        }

        public string Title
        {
            get { return Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyTitleAttribute>().Title; }
        }

        public string Description
        {
            get { return Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyDescriptionAttribute>().Description; }
        }

        public string EmailAddress
        {
            get { return "info@company.example"; }
        }

        public ICommand MailToCommand { get; private set; }

        private void MailToExecute()
        {
            // Process.Start hands the mailto URI to the system's default handler, with the subject
            // filled in.
            Process.Start("mailto:" + EmailAddress + "?subject=JalmeNo");
        }
    }
}
