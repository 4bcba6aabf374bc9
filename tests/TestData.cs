using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using JalmeNo.Models;
using JalmeNo.Services;
using Xunit;

// The view models share Messenger.Default and SimpleIoc.Default.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalmeNo.Tests
{
    /// <summary>
    /// Answers the file dialogs with a set path, declines each question and keeps the errors shown.
    /// </summary>
    internal class TestIOService : IIOService
    {
        public string FileName;
        public readonly List<Exception> Errors = new List<Exception>();
        public readonly List<string> Questions = new List<string>();

        public string OpenFileDialog(string defaultExt, string filter) { return FileName; }
        public string SaveFileDialog(string defaultExt, string filter) { return FileName; }
        public void ErrorDialog(Exception e) { Errors.Add(e); }
        public void AboutDialog() { }
        public bool ConfirmationDialog(string message, string caption) { Questions.Add(message); return false; }
    }

    /// <summary>
    /// Runs each post at once on the posting thread, so a BackgroundWorker reports in order.
    /// </summary>
    internal class ImmediateSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) { d(state); }
    }

    internal static class TestData
    {
        public static string NewFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "JalmeNo.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Writes a hex file of 1024 lines and returns the 4096 data bytes that its lines hold.
        /// </summary>
        public static byte[] WriteHexFile(string path)
        {
            var data = new byte[4096];
            var lines = new string[1024];
            for (int i = 0; i < lines.Length; i++)
            {
                for (int j = 0; j < 4; j++)
                    data[i * 4 + j] = (byte)(i * 7 + j * 61);
                lines[i] = string.Format(":04{0:X4}00{1}A5", i * 4, BitConverter.ToString(data, i * 4, 4).Replace("-", ""));
            }
            File.WriteAllLines(path, lines);
            return data;
        }

        /// <summary>
        /// Points the bank at a new hex file and names and sets three of its patches.
        /// </summary>
        public static byte[] FillBank(Bank bank, string hexPath)
        {
            bank.HexPath = hexPath;
            bank.Patch0.Name = "Slapback";
            bank.Patch0.Pot1Name = "Time";
            bank.Patch0.Pot1Value = 12;
            bank.Patch3.Name = "Sixteen letters!";
            bank.Patch3.Pot2Name = "Mix";
            bank.Patch3.Pot2Value = 200;
            bank.Patch3.Pot2CompValue = 99;
            bank.Patch7.Pot3Name = "Rept";
            bank.Patch7.Pot3Value = 255;
            return WriteHexFile(hexPath);
        }

        public static Patch[] Patches(Bank bank)
        {
            return new[] { bank.Patch0, bank.Patch1, bank.Patch2, bank.Patch3, bank.Patch4, bank.Patch5, bank.Patch6, bank.Patch7 };
        }

        /// <summary>
        /// The device image: the hex data, then each patch's 36-byte record.
        /// </summary>
        public static byte[] Image(byte[] hexData, Bank bank)
        {
            var image = new List<byte>(hexData);
            foreach (Patch p in Patches(bank))
            {
                image.Add(0);
                image.AddRange(Encoding.ASCII.GetBytes(p.Name.PadRight(16)));
                image.Add((byte)(bank.eTap2HWCompatibility ? 1 : 0));
                image.AddRange(Encoding.ASCII.GetBytes(p.Pot1Name.PadRight(5) + p.Pot2Name.PadRight(5) + p.Pot3Name.PadRight(5)));
                image.AddRange(new[] { p.Pot1Value, bank.eTap2HWCompatibility ? p.Pot2CompValue : p.Pot2Value, p.Pot3Value });
            }
            return image.ToArray();
        }
    }
}
