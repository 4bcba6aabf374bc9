/*
 * Initializes MVVM Light's dispatcher helper once, before any App instance is created.
 */
using System.Windows;
using GalaSoft.MvvmLight.Threading;

namespace JalmeNo
{
    public partial class App : Application
    {
        static App()
        {
            DispatcherHelper.Initialize();
        }
    }
}
