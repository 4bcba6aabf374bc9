/*
 * Tracks the bank that is loaded elsewhere and lets the user pick its hex file. The bank arrives
 * through BankMessage and the busy state through BusyMessage, both via the MVVM Light messenger,
 * and this view model sends no messages itself. Setting HexPath edits the shared Bank object in
 * place, so the main and write view models see the new path without a new message.
 */
using System.ComponentModel.DataAnnotations;
using System.Dynamic;
using System.Windows.Input;
using JalmeNo.Messages;
using JalmeNo.Models;
using JalmeNo.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace JalmeNo.ViewModels
{
    public class BankViewModel : ViewModelBase
    {
        private readonly IIOService _ioService;
        private Bank _bank;

        private bool _isBusy;

        public BankViewModel(IIOService ioService)
        {
            _ioService = ioService;

            BrowseHexCommand = new RelayCommand(BrowseHexExecute);

            MessengerInstance.Register<BankMessage>(this,
                (m) =>
                {
                    Bank = m.Content;
                });

            MessengerInstance.Register<BusyMessage>(this,
                (m) =>
                {
                    IsBusy = m.Content;
                });
        }

        public Bank Bank
        {
            get { return _bank; }
            private set
            {
                if (_bank != value)
                {
                    _bank = value;
                    RaisePropertyChanged("Bank");
                }
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            private set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    RaisePropertyChanged("IsBusy");
                }
            }
        }

        public ICommand BrowseHexCommand { get; private set; }

        private void BrowseHexExecute()
        {
            string path = _ioService.OpenFileDialog(".hex", "Hex file|*.hex");

            // A canceled dialog returns null, which leaves the current path unchanged.
            if (!string.IsNullOrEmpty(path))
                Bank.HexPath = path;
        }
    }
}
