/*
 * Registers services and view models in MVVM Light's SimpleIoc container and exposes the view
 * models as properties for binding. The static constructor registers either the design-time or the
 * runtime service implementations, then the four view models. Each property resolves its view
 * model from the container through the common service locator. Cleanup disposes the serial port
 * service.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using JalmeNo.Design;
using JalmeNo.Services;

namespace JalmeNo.ViewModels
{
    public class ViewModelLocator
    {
        static ViewModelLocator()
        {
            // This must run before any GetInstance call, because every property and Cleanup
            // resolve through ServiceLocator.Current.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // The designer gets the Design implementations, and a running app gets the real ones.
            if (ViewModelBase.IsInDesignModeStatic)
            {
                SimpleIoc.Default.Register<IIOService, DesignIOService>();
                SimpleIoc.Default.Register<IBankFileService, DesignBankFileService>();
                SimpleIoc.Default.Register<IBankDataService, DesignBankDataService>();
                SimpleIoc.Default.Register<ISerialPortService, DesignSerialPortService>();
            }
            else
            {
                SimpleIoc.Default.Register<IIOService, IOService>();
                SimpleIoc.Default.Register<IBankFileService, BankFileService>();
                SimpleIoc.Default.Register<IBankDataService, BankDataService>();
                SimpleIoc.Default.Register<ISerialPortService, SerialPortService>();
            }

            // Passing true builds each view model at registration instead of on first request, and
            // SimpleIoc keeps one shared instance per type.
            SimpleIoc.Default.Register<BankViewModel>(true);
            SimpleIoc.Default.Register<WriteViewModel>(true);
            SimpleIoc.Default.Register<AboutViewModel>(true);
            SimpleIoc.Default.Register<MainViewModel>(true);
        }

        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public WriteViewModel Write
        {
            get
            {
                return ServiceLocator.Current.GetInstance<WriteViewModel>();
            }
        }

        public BankViewModel Bank
        {
            get
            {
                return ServiceLocator.Current.GetInstance<BankViewModel>();
            }
        }

        public AboutViewModel About
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AboutViewModel>();
            }
        }

        /// <summary>
        /// The main window's Closing handler calls this, and it disposes the shared serial port
        /// service resolved from the container.
        /// </summary>
        public static void Cleanup()
        {
            ServiceLocator.Current.GetInstance<ISerialPortService>().Dispose();
        }
    }
}
