/*
 * Sends a byte array to a serial port at 9600 baud, 8 data bits, no parity and one stop bit, on a
 * BackgroundWorker thread. WriteAsync starts one write at a time and runs its callback when the
 * worker completes. DoWriteWork opens the port named by SetPortName, writes 32-byte chunks and
 * reports progress, which WritingProgressChanged passes to subscribers. Cancel asks the running
 * write to stop between chunks.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;

namespace JalmeNo.Services
{
    public class SerialPortService : ISerialPortService, IDisposable
    {
        private const int PORT_BAUD_RATE = 9600;
        private const Parity PORT_PARITY = Parity.None;
        private const int PORT_DATA_BITS = 8;
        private const StopBits PORT_STOP_BITS = StopBits.One;

        private readonly BackgroundWorker _writeWorker;

        public SerialPortService()
        {
            _writeWorker = new BackgroundWorker();

            _writeWorker.WorkerReportsProgress = true;
            _writeWorker.WorkerSupportsCancellation = true;
            _writeWorker.DoWork += DoWriteWork;
        }

        public void WriteAsync(byte[] data, Action<Exception> callback)
        {
            // Only one write can run at a time; a second request gets an error in its callback
            // right away instead of waiting.
            if (_writeWorker.IsBusy)
            {
                callback(new Exception("Serial Port service is busy."));
                return;
            }

            // The handler removes itself, so each callback runs once and only for its own write.
            // RunWorkerCompleted is raised on the thread that started the worker when that thread
            // has a synchronization context, such as the UI thread.
            RunWorkerCompletedEventHandler handler = null;
            handler = (o, e) =>
            {
                _writeWorker.RunWorkerCompleted -= handler;

                // e.Error holds the exception thrown by DoWriteWork, and it is null after either
                // success or a cancel.
                callback(e.Error);
            };

            _writeWorker.RunWorkerCompleted += handler;
            _writeWorker.RunWorkerAsync(data);
        }

        private void DoWriteWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            byte[] data = e.Argument as byte[];

            using (var port = new SerialPort(PortName, PORT_BAUD_RATE, PORT_PARITY, PORT_DATA_BITS, PORT_STOP_BITS))
            {
                try
                {
                    const int WRITE_CYCLE_LENGTH = 32;

                    port.Open();
                    // A 4384-byte image from the bank data service is 137 chunks of exactly 32
                    // bytes. Progress is reported after each chunk from its start offset, so the
                    // last chunk, at offset 4352, reports 100 * 4352 / 4384 = 99 before the final
                    // 100.
                    for (int i = 0; i < data.Length; i += WRITE_CYCLE_LENGTH)
                    {
                        // Cancellation is checked only between chunks, so a chunk that is already
                        // being written finishes first.
                        if (worker.CancellationPending)
                        {
                            e.Cancel = true;
                            worker.ReportProgress(0, "Writing data... canceled!");
                            return;
                        }

                        port.Write(data, i, WRITE_CYCLE_LENGTH);
                        worker.ReportProgress(100 * i / data.Length, "Writing data...");
                    }

                    worker.ReportProgress(100, "Data stored!");
                }
                catch
                {
                    // Any failure, including opening the port, reports 0 and is replaced by an
                    // InvalidDataException, which reaches the callback as e.Error.
                    worker.ReportProgress(0, "Writing data... error!");
                    throw new InvalidDataException("Error while writting data!");
                }
            }
        }

        public void Cancel()
        {
            _writeWorker.CancelAsync();
        }

        /// <summary>
        /// Subscribers are attached straight to the worker's ProgressChanged, so they get the
        /// percentage and the message string as UserState.
        /// </summary>
        public event ProgressChangedEventHandler WritingProgressChanged
        {
            add
            {
                _writeWorker.ProgressChanged += value;
            }
            remove
            {
                _writeWorker.ProgressChanged -= value;
            }
        }

        public string[] GetPortNames()
        {
            return SerialPort.GetPortNames();
        }

        /// <summary>
        /// Null until SetPortName is called.
        /// </summary>
        public string PortName { get; private set; }

        public void SetPortName(string portName)
        {
            PortName = portName;
        }

        public void Dispose()
        {
            _writeWorker.Dispose();
        }
    }
}
