/*
 * Drives the writing of the current bank to the device. WriteExecuted validates the bank, asks the
 * bank data service for the byte image and passes it to the serial port service, and both services
 * report progress into the same Progress and ProgressMessage pair. IsBusy stays true from the
 * start of a write until the serial callback or a data error, and each change is broadcast as a
 * BusyMessage. Errors go out as ExceptionMessage for the main view model to show, and the bank
 * itself arrives through BankMessage.
 */
using System;
using System.Linq;
using System.Windows.Input;
using JalmeNo.Messages;
using JalmeNo.Models;
using JalmeNo.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace JalmeNo.ViewModels
{
    public class WriteViewModel : ViewModelBase
    {
        private readonly ISerialPortService _serialPortService;
        private readonly IBankDataService _bankDataService;

        private int _progress;
        private string _progressMessage;

        private bool _isBusy;

        public WriteViewModel(ISerialPortService serialPortService, 
            IBankDataService bankDataService)
        {
            _bankDataService = bankDataService;
            // UserState carries the message string from each service's progress event.
            _bankDataService.LoadingProgressChanged += (o, e) => ReportProgress(e.ProgressPercentage, e.UserState.ToString());

            _serialPortService = serialPortService;
            _serialPortService.WritingProgressChanged += (o, e) => ReportProgress(e.ProgressPercentage, e.UserState.ToString());

            // Picks the first port found; with no ports this is null and IsPortSelected stays
            // false.
            SelectedPort = PortNames.FirstOrDefault();

            WriteCommand = new RelayCommand(WriteExecuted);
            CancelCommand = new RelayCommand(CancelExecuted);

            MessengerInstance.Register<BankMessage>(this,
                (m) =>
                {
                    Bank = m.Content;
                    // A new bank clears the progress left from the previous write.
                    ClearProgress();
                });
        }

        /// <summary>
        /// Set only from BankMessage, so it is the same instance the main view model holds.
        /// </summary>
        private Bank Bank { get; set; }

        /// <summary>
        /// There is no backing field: the port name is kept in the serial port service, which uses
        /// it when it opens the port.
        /// </summary>
        public string SelectedPort
        {
            get { return _serialPortService.PortName; }
            // IsPortSelected is derived from this value, so it is raised here too.
            set
            {
                if (_serialPortService.PortName != value)
                {
                    _serialPortService.SetPortName(value);
                    RaisePropertyChanged("SelectedPort");
                    RaisePropertyChanged("IsPortSelected");
                }
            }
        }

        public bool IsPortSelected
        {
            get { return SelectedPort != null; }
        }

        public string[] PortNames
        {
            // Asks the system for port names on every read, so the list shows the ports present at
            // that moment.
            get { return _serialPortService.GetPortNames(); }
        }

        public int Progress
        {
            get { return _progress; }
            private set
            {
                if (_progress != value)
                {
                    _progress = value;
                    RaisePropertyChanged("Progress");
                }
            }
        }

        public string ProgressMessage
        {
            get { return _progressMessage; }
            private set
            {
                if (_progressMessage != value)
                {
                    _progressMessage = value;
                    RaisePropertyChanged("ProgressMessage");
                }
            }
        }

        public ICommand WriteCommand { get; private set; }

        private void WriteExecuted()
        {
            // Progress is reset even when validation fails, so no old message stays on screen.
            ClearProgress();

            Bank.Validate();
            if (!Bank.HasErrors)
            {
                // Setting IsBusy here sends BusyMessage(true) before GetData, which in
                // BankDataService runs synchronously and raises its own progress.
                IsBusy = true;

                _bankDataService.GetData(Bank, (data, error) =>
                {
                    if (error != null)
                    {
                        SendErrorMessage(error);
                        IsBusy = false;
                        return;
                    }

                    _serialPortService.WriteAsync(data, e =>
                    {
                        if (e != null)
                            SendErrorMessage(e);

                        // Runs after success, failure, cancel and the busy refusal alike, so the
                        // busy state is released once the serial service answers.
                        IsBusy = false;
                    });
                });
            }
        }

        public ICommand CancelCommand { get; private set; }

        private void CancelExecuted()
        {
            // Takes effect between 32-byte chunks, and the write callback still runs and clears
            // IsBusy.
            _serialPortService.Cancel();
        }

        private void ReportProgress(int progressPercentage, string progressMessage)
        {
            Progress = progressPercentage;
            ProgressMessage = progressMessage;
        }

        private void ClearProgress()
        {
            ReportProgress(0, string.Empty);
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

                    SendBusyMessage(_isBusy);
                }
            }
        }

        private void SendBusyMessage(bool isBusy)
        {
            MessengerInstance.Send(new BusyMessage(isBusy));
        }

        private void SendErrorMessage(Exception error)
        {
            MessengerInstance.Send(new ExceptionMessage(error));
        }
    }
}
