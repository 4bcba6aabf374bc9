using System;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using JalmeNo.Messages;
using JalmeNo.Services;
using JalmeNo.ViewModels;
using Xunit;

namespace JalmeNo.Tests
{
    /// <summary>
    /// Writes through the program's SerialPortService to the device stand-in of stubs/device.sh,
    /// which sets JALMENO_PORT and JALMENO_DEVICE.
    /// </summary>
    public class WriteTests : IDisposable
    {
        private static readonly string Port = Environment.GetEnvironmentVariable("JALMENO_PORT");
        private readonly SerialPort _device;
        private readonly TestIOService _io = new TestIOService();

        public WriteTests()
        {
            Messenger.Reset();
            // The test's own end of the pair, at 9600 baud, 8 data bits, no parity and one stop
            // bit.
            _device = new SerialPort(Environment.GetEnvironmentVariable("JALMENO_DEVICE"), 9600, Parity.None, 8, StopBits.One);
            // A read that gets nothing for 10 seconds throws instead of hanging the test.
            _device.ReadTimeout = 10000;
            _device.Open();
        }

        public void Dispose()
        {
            _device.Close();
        }

        private Task<byte[]> ReadDevice(int count)
        {
            return Task.Run(() =>
            {
                var data = new byte[count];
                // Read may return fewer bytes than asked, so it loops until count bytes have
                // arrived.
                for (int read = 0; read < count; )
                    read += _device.Read(data, read, count - read);
                return data;
            });
        }

        /// <summary>
        /// Runs the command with the worker's reports and completion run at once, in order, and
        /// waits until the write is no longer busy.
        /// </summary>
        private static void Run(WriteViewModel write, ICommand command)
        {
            var done = new ManualResetEventSlim();
            // Sets the event when IsBusy is reported false, the end of the write.
            PropertyChangedEventHandler handler = (s, e) => { if (e.PropertyName == "IsBusy" && !write.IsBusy) done.Set(); };
            write.PropertyChanged += handler;
            WithImmediateContext(() => command.Execute(null));
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            write.PropertyChanged -= handler;
        }

        /// <summary>
        /// Runs the action with the ImmediateSynchronizationContext current, so the workers that it
        /// starts report and complete at once on their own thread.
        /// </summary>
        private static void WithImmediateContext(Action action)
        {
            // Saves the current context so it is put back even if the action throws.
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new ImmediateSynchronizationContext());
            try
            {
                action();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        /// <summary>
        /// A write view model on the real services, joined to a main view model whose dialogs
        /// the test answers.
        /// </summary>
        private WriteViewModel NewWriteViewModel(out MainViewModel main)
        {
            var write = new WriteViewModel(new SerialPortService(), new BankDataService());
            main = new MainViewModel(_io, new BankFileService());
            return write;
        }

        [Fact]
        public async Task WriteSendsTheBankImageToTheDevice()
        {
            var locator = new ViewModelLocator();
            byte[] hexData = TestData.FillBank(locator.Main.Bank, Path.Combine(TestData.NewFolder(), "firmware.hex"));
            locator.Main.Bank.eTap2HWCompatibility = true;
            locator.Write.SelectedPort = Port;
            // Reading starts before the write so no sent byte is missed; 4384 is the full image
            // size.
            Task<byte[]> received = ReadDevice(4384);

            Run(locator.Write, locator.Write.WriteCommand);

            Assert.Equal(TestData.Image(hexData, locator.Main.Bank), await received);
            Assert.Equal(100, locator.Write.Progress);
            Assert.Equal("Data stored!", locator.Write.ProgressMessage);
            Assert.False(locator.Write.IsBusy);
        }

        [Fact]
        public void InvalidBankSendsNothing()
        {
            MainViewModel main;
            WriteViewModel write = NewWriteViewModel(out main);
            // 25 characters against a limit of 16, so validation fails.
            main.Bank.Patch1.Name = "Far too long a patch name";
            write.SelectedPort = Port;
            bool wasBusy = false;
            // The |= keeps any true seen, so a single busy report would fail the check.
            Messenger.Default.Register<BusyMessage>(this, m => wasBusy |= m.Content);

            // No Run here: an invalid bank is expected to start no write, so there is no IsBusy
            // change to wait for.
            write.WriteCommand.Execute(null);

            Assert.True(main.Bank.HasErrors);
            Assert.False(wasBusy);
            Assert.Equal(0, _device.BytesToRead);
            Assert.Empty(_io.Errors);
        }

        [Fact]
        public async Task CancelStopsTheWriteWithoutError()
        {
            MainViewModel main;
            WriteViewModel write = NewWriteViewModel(out main);
            byte[] hexData = TestData.FillBank(main.Bank, Path.Combine(TestData.NewFolder(), "firmware.hex"));
            write.SelectedPort = Port;
            write.PropertyChanged += (s, e) =>
            {
                // Cancels as soon as the writing stage is announced.
                if (e.PropertyName == "ProgressMessage" && write.ProgressMessage == "Writing data...")
                    write.CancelCommand.Execute(null);
            };

            Run(write, write.WriteCommand);

            Assert.Equal("Writing data... canceled!", write.ProgressMessage);
            Assert.Empty(_io.Errors);
            // The first 32-byte chunk left before the cancel was seen.
            Assert.Equal(hexData.Take(32), await ReadDevice(32));
        }

        [Fact]
        public void PortThatCannotOpenEndsInAnError()
        {
            MainViewModel main;
            WriteViewModel write = NewWriteViewModel(out main);
            TestData.FillBank(main.Bank, Path.Combine(TestData.NewFolder(), "firmware.hex"));
            // A path in a new empty folder names no port, so opening it fails.
            write.SelectedPort = Path.Combine(TestData.NewFolder(), "missing");

            Run(write, write.WriteCommand);

            Assert.Equal("Error while writting data!", Assert.Single(_io.Errors).Message);
            Assert.Equal("Writing data... error!", write.ProgressMessage);
            // The main view model is not left busy after the error.
            Assert.False(main.IsBusy);
        }

        [Fact]
        public async Task SecondWriteWhileOneRunsIsRefused()
        {
            // Drives the service directly to test its busy guard without view models.
            var service = new SerialPortService();
            service.SetPortName(Port);
            Task<byte[]> received = ReadDevice(64);
            var done = new ManualResetEventSlim();
            var secondAsked = new ManualResetEventSlim();
            Exception first = null, second = null;
            // The first write waits at its first report, on its own thread, until the second is asked.
            service.WritingProgressChanged += (s, e) => secondAsked.Wait(TimeSpan.FromSeconds(30));
            WithImmediateContext(() =>
            {
                // The immediate context runs the first write's report on its worker thread, where
                // the handler blocks it; the second call thus finds the service still busy.
                service.WriteAsync(new byte[64], e => { first = e; done.Set(); });
                service.WriteAsync(new byte[32], e => second = e);
            });
            // Releases the first write after both calls have been made.
            secondAsked.Set();

            Assert.Equal("Serial Port service is busy.", second.Message);
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            Assert.Null(first);
            // All 64 bytes of the first write still reach the device.
            Assert.Equal(64, (await received).Length);
        }
    }
}
