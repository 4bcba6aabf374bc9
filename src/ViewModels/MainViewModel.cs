/*
 * Holds the current bank and runs the open, save and about commands. Every change of Bank is
 * broadcast as a BankMessage so the bank and write view models follow it, starting with the new
 * Bank created in the constructor. Errors from the file service, from copying the hex file and
 * from other view models via ExceptionMessage all end in the IO service's error dialog.
 * BusyMessage only mirrors the busy state into IsBusy.
 */
using System;
using System.IO;
using System.Timers;
using System.Windows.Input;
using JalmeNo.Messages;
using JalmeNo.Models;
using JalmeNo.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace JalmeNo.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        private readonly IIOService _ioService;
        private readonly IBankFileService _bankService;
        private Bank _bank;

        private bool _isBusy;

        public MainViewModel(IIOService ioService,
            IBankFileService bankService)
        {
            _ioService = ioService;
            _bankService = bankService;

            Bank = new Bank();

            OpenBankCommand = new RelayCommand(OpenBankExecute);
            SaveBankCommand = new RelayCommand(SaveBankExecute);
            AboutCommand = new RelayCommand(AboutExecute);

            MessengerInstance.Register<ExceptionMessage>(this,
                (m) =>
                {
                    RaiseErrorMessage(m.Content);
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
            // Assigning the same instance does nothing; a different one raises PropertyChanged and
            // then sends the BankMessage.
            private set
            {
                if (_bank != value)
                {
                    _bank = value;
                    RaisePropertyChanged("Bank");
                    SendBankMessage(_bank);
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

        public ICommand OpenBankCommand { get; private set; }

        private void OpenBankExecute()
        {
            string path = _ioService.OpenFileDialog(".bnkx", "Bank file|*.bnkx");

            // LoadBank reports through the callback before it returns, and on error the previous
            // bank stays current.
            if (!string.IsNullOrEmpty(path))
                _bankService.LoadBank(path, (bank, error) =>
                {
                    if (error != null)
                    {
                        RaiseErrorMessage(error);
                        return;
                    }

                    Bank = bank;
                });
        }

        public ICommand SaveBankCommand { get; private set; }

        private void SaveBankExecute()
        {
            string path = _ioService.SaveFileDialog(".bnkx", "Bank file|*.bnkx");

            if (!string.IsNullOrEmpty(path))
            {
                // The hex file is copied next to the new bank file and HexPath is repointed before
                // serializing, so the saved bank and its hex file stay together, which is where
                // LoadBank later looks. For example, saving to D:\banks\b.bnkx with HexPath
                // C:\fw\main.hex copies the file to D:\banks\main.hex.
                if (!string.IsNullOrEmpty(Bank.HexPath))
                {
                    string newHexFilePath = Path.GetDirectoryName(path) + "\\" + Path.GetFileName(Bank.HexPath);
                    try
                    {
                        CopyHexFile(Bank.HexPath, newHexFilePath);
                        Bank.HexPath = newHexFilePath;
                    }
                    catch (Exception ex)
                    {
                        // A failed copy is shown, but the save still goes ahead with the old
                        // HexPath.
                        RaiseErrorMessage(new IOException("Cannot copy the hex file!", ex));
                    }
                }

                _bankService.SaveBank(path, Bank, error =>
                {
                    if (error != null)
                        RaiseErrorMessage(error);
                });
            }
        }

        private void CopyHexFile(string sourceFileName, string destFileName)
        {
            // When the source and destination are the same path, as when saving beside the current
            // hex file, nothing is copied.
            if (sourceFileName != destFileName)
            {
                // If the user declines to replace an existing file, nothing is copied, and the
                // caller still points HexPath at the file already there.
                if (File.Exists(destFileName))
                    if (!_ioService.ConfirmationDialog("\"" + destFileName + "\" already exist. Do you want to replace it?", "Saving hex file"))
                        return;

                // Overwrite is allowed because the replacement was confirmed or the file did not
                // exist.
                File.Copy(sourceFileName, destFileName, true);
            }
        }

        public ICommand AboutCommand { get; private set; }

        private void AboutExecute()
        {
            _ioService.AboutDialog();
        }

        private void SendBankMessage(Bank bank)
        {
            MessengerInstance.Send<BankMessage>(new BankMessage(bank));
        }

        private void RaiseErrorMessage(Exception error)
        {
            _ioService.ErrorDialog(error);
        }
    }
}
