/*
 * Saves and opens bank files through MainViewModel with the real BankFileService, answering its
 * dialogs with TestIOService. Saving copies the hex file beside the bank file and repoints HexPath
 * there; opening builds a new Bank, sends it in a BankMessage and, on a broken file, keeps the
 * current bank and shows an error.
 */
using System.IO;
using GalaSoft.MvvmLight.Messaging;
using JalmeNo.Messages;
using JalmeNo.Models;
using JalmeNo.Services;
using JalmeNo.ViewModels;
using Xunit;

namespace JalmeNo.Tests
{
    public class BankFileTests
    {
        private readonly TestIOService _io = new TestIOService();
        private readonly MainViewModel _main;

        public BankFileTests()
        {
            // Clears registrations left by other tests on the shared messenger before this test's
            // view model is built.
            Messenger.Reset();
            _main = new MainViewModel(_io, new BankFileService());
        }

        private void Save(string path)
        {
            // TestIOService answers both file dialogs with this path.
            _io.FileName = path;
            _main.SaveBankCommand.Execute(null);
        }

        private void Open(string path)
        {
            _io.FileName = path;
            _main.OpenBankCommand.Execute(null);
        }

        [Fact]
        public void SavedBankOpensAgainEqualWithItsHexFileBeside()
        {
            string source = TestData.NewFolder(), target = TestData.NewFolder(), moved = TestData.NewFolder();
            Bank saved = _main.Bank;
            TestData.FillBank(saved, Path.Combine(source, "firmware.hex"));
            saved.eTap2HWCompatibility = true;

            Save(Path.Combine(target, "bank.bnkx"));
            Assert.Empty(_io.Errors);
            Assert.Equal(File.ReadAllText(Path.Combine(source, "firmware.hex")), File.ReadAllText(Path.Combine(target, "firmware.hex")));
            Assert.Equal(target + "\\firmware.hex", saved.HexPath);

            // The hex path is looked up beside the bank file wherever it was saved.
            File.Copy(Path.Combine(target, "bank.bnkx"), Path.Combine(moved, "bank.bnkx"));
            BankMessage received = null;
            // Registered before opening so the broadcast of the opened bank is caught.
            Messenger.Default.Register<BankMessage>(this, m => received = m);
            Open(Path.Combine(moved, "bank.bnkx"));

            Bank opened = _main.Bank;
            Assert.Empty(_io.Errors);
            // Opening gives a new instance, the same one sent in the message.
            Assert.NotSame(saved, opened);
            Assert.Same(opened, received.Content);
            Assert.Equal(moved + "\\firmware.hex", opened.HexPath);
            Assert.True(opened.eTap2HWCompatibility);
            // Compares every settable Patch property across all eight patches, so any value lost
            // on the round trip fails.
            for (int i = 0; i < 8; i++)
                foreach (var property in typeof(Patch).GetProperties())
                    if (property.CanWrite)
                        Assert.Equal(property.GetValue(TestData.Patches(saved)[i]), property.GetValue(TestData.Patches(opened)[i]));
        }

        [Fact]
        public void SavingAsksBeforeReplacingAHexFile()
        {
            string source = TestData.NewFolder(), target = TestData.NewFolder();
            TestData.FillBank(_main.Bank, Path.Combine(source, "firmware.hex"));
            // A different file already sits where the save would copy the hex file.
            File.WriteAllText(Path.Combine(target, "firmware.hex"), "kept");

            Save(Path.Combine(target, "bank.bnkx"));

            // TestIOService declines the one question, so the old file stays, yet HexPath still
            // points beside the bank and the bank file is written.
            Assert.Single(_io.Questions);
            Assert.Equal("kept", File.ReadAllText(Path.Combine(target, "firmware.hex")));
            Assert.Equal(target + "\\firmware.hex", _main.Bank.HexPath);
            Assert.True(File.Exists(Path.Combine(target, "bank.bnkx")));
        }

        [Fact]
        public void BankWithoutHexFileOpensAgainAndBrokenFileIsRefused()
        {
            string folder = TestData.NewFolder();
            // A new bank with no hex path saves and reopens with HexPath still null.
            Save(Path.Combine(folder, "new.bnkx"));
            Bank saved = _main.Bank;
            Open(Path.Combine(folder, "new.bnkx"));
            Assert.Empty(_io.Errors);
            Assert.NotSame(saved, _main.Bank);
            Assert.Null(_main.Bank.HexPath);

            // XmlSerializer alone would skip the unknown element; the schema refuses it.
            File.WriteAllText(Path.Combine(folder, "broken.bnkx"),
                File.ReadAllText(Path.Combine(folder, "new.bnkx")).Replace("</Bank>", "<Patch8 /></Bank>"));
            Bank kept = _main.Bank;
            Open(Path.Combine(folder, "broken.bnkx"));
            Assert.Equal("Cannot open the bank file.", Assert.Single(_io.Errors).Message);
            // A refused open leaves the current bank in place.
            Assert.Same(kept, _main.Bank);
        }
    }
}
