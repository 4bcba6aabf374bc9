/*
 * Checks the byte image that BankDataService builds from a bank: its length and layout, the
 * compatibility switch for the second pot value, cutting of overlong names, and failure on a
 * broken hex file.
 */
using System;
using System.IO;
using System.Linq;
using JalmeNo.Models;
using JalmeNo.Services;
using Xunit;

namespace JalmeNo.Tests
{
    public class BankDataServiceTests
    {
        /// <summary>
        /// Reads the results right after the call, so it relies on GetData having called back by
        /// then; otherwise both outputs stay null.
        /// </summary>
        private static void GetData(Bank bank, out byte[] data, out Exception error)
        {
            byte[] result = null;
            Exception failure = null;
            new BankDataService().GetData(bank, (d, e) => { result = d; failure = e; });
            data = result;
            error = failure;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ImageIsTheHexDataThenEachPatchRecord(bool eTap2HWCompatibility)
        {
            var bank = new Bank { eTap2HWCompatibility = eTap2HWCompatibility };
            byte[] hexData = TestData.FillBank(bank, Path.Combine(TestData.NewFolder(), "firmware.hex"));

            byte[] data;
            Exception error;
            GetData(bank, out data, out error);

            Assert.Null(error);
            // 4096 bytes of hex data plus 8 records of 36 bytes: 4096 + 288 = 4384.
            Assert.Equal(4384, data.Length);
            Assert.Equal(TestData.Image(hexData, bank), data);
            // Patch 3's second pot value sits at 4096 + 3 * 36 + 34.
            Assert.Equal(eTap2HWCompatibility ? 99 : 200, data[4096 + 3 * 36 + 34]);
        }

        [Fact]
        public void NamesLongerThanTheirFieldsAreCutSoEachRecordStays36Bytes()
        {
            var bank = new Bank();
            byte[] hexData = TestData.FillBank(bank, Path.Combine(TestData.NewFolder(), "firmware.hex"));
            // Each name is one character past its field, so the image must hold only the first 16
            // and 5 characters.
            bank.Patch3.Name = "Seventeen letters";
            bank.Patch3.Pot2Name = "Mixing";

            byte[] data;
            Exception error;
            GetData(bank, out data, out error);

            Assert.Null(error);
            // The expected image is built from the cut names, "Seventeen letter" and "Mixin".
            bank.Patch3.Name = "Seventeen letter";
            bank.Patch3.Pot2Name = "Mixin";
            Assert.Equal(TestData.Image(hexData, bank), data);
        }

        [Theory]
        [InlineData(0, ":0400000001020304G5")]
        [InlineData(1023, null)]
        public void HexFileWithABadOrMissingLineIsInvalid(int line, string replacement)
        {
            var bank = new Bank();
            TestData.FillBank(bank, Path.Combine(TestData.NewFolder(), "firmware.hex"));
            var lines = File.ReadAllLines(bank.HexPath).ToList();
            if (replacement == null)
                lines.RemoveAt(line);
            else
                lines[line] = replacement;
            File.WriteAllLines(bank.HexPath, lines);

            byte[] data;
            Exception error;
            GetData(bank, out data, out error);

            Assert.Null(data);
            Assert.IsType<FileLoadException>(error);
            Assert.Equal("Hex file is invalid!", error.Message);
        }
    }
}
