/*
 * Builds the byte image written to the device: four data bytes from each of 1024 lines of the
 * bank's hex file, followed by eight 36-byte patch records, 4096 + 288 = 4384 bytes in all. The
 * public GetData runs synchronously, raises LoadingProgressChanged at start and end, and hands the
 * image or a wrapped exception to the callback. The private GetData puts the hex part first and
 * the patch records after it. GetBankData calls GetPatchData once per patch with the bank's single
 * compatibility flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using JalmeNo.Models;

namespace JalmeNo.Services
{
    public class BankDataService : IBankDataService
    {
        private const int PATCH_NAME_LENGTH = 16;
        private const int POT_NAME_LENGTH = 5;

        private const byte PATCH_COMPATIBLE_VALUE = 1;
        private const byte PATCH_INCOMPATIBLE_VALUE = 0;

        private const int HEX_BASE = 16;
        private const int HEX_LINE_LENGTH = 18;
        private const int MAX_HEX_LINES = 1024;
        private const int HEX_DATA_LENGTH = 4096;
        private const int PATCH_DATA_LENGTH = 36;
        private const int BANK_DATA_LENGHT = 288;
        private const int TOTAL_DATA_LENGTH = 4384;

        /// <summary>
        /// The callback runs on the caller's thread before this method returns, with either the
        /// image and null or null and a FileLoadException.
        /// </summary>
        public void GetData(Bank bank, Action<byte[], Exception> callback)
        {
            byte[] data;
            try
            {
                RaiseProgressChanged(0, "Loading hex data...");

                data = GetData(bank);

                RaiseProgressChanged(100, "Hex data loaded!");
            }
            catch (Exception ex)
            {
                RaiseProgressChanged(0, "Loading hex data... error!");
                // Every failure to build the image is reported as an invalid hex file.
                callback(null, new FileLoadException("Hex file is invalid!", ex));
                return;
            }
            callback(data, null);
        }

        private byte[] GetData(Bank bank)
        {
            // Capacity is the full image size, and the hex bytes must go in first because the
            // patch records are expected from offset 4096.
            List<byte> hexData = new List<byte>(TOTAL_DATA_LENGTH);

            hexData.AddRange(ReadHexDataString(bank.HexPath));

            hexData.AddRange(GetBankData(bank));

            return hexData.ToArray();
        }

        private byte[] ReadHexDataString(string path)
        {
            List<byte> hexData = new List<byte>(HEX_DATA_LENGTH);
            string hexStr = string.Empty;

            // Accepts only a colon followed by exactly 18 hex digits, a 19-character line;
            // anything else, including a blank line, stops the read with InvalidDataException.
            string regexPattern = @"\A[:][0-9a-fA-F]{" + HEX_LINE_LENGTH + "," + HEX_LINE_LENGTH + "}$";

            using (StreamReader sr = File.OpenText(path))
            {
                // Exactly 1024 lines are read, each giving 4 bytes, so the result is 4096 bytes;
                // lines after the 1024th are never read.
                for (int i = 0; i < MAX_HEX_LINES ; i++)
                {
                    hexStr = sr.ReadLine();
                    if (System.Text.RegularExpressions.Regex.IsMatch(hexStr, regexPattern))
                    {
                        // Takes characters 9 to 16, four byte pairs, and skips characters 1 to 8
                        // and 17 to 18; for example ":0400000012345678AB" yields 0x12, 0x34, 0x56,
                        // 0x78.
                        hexData.Add(Convert.ToByte(hexStr.Substring(9, 2), HEX_BASE));
                        hexData.Add(Convert.ToByte(hexStr.Substring(11, 2), HEX_BASE));
                        hexData.Add(Convert.ToByte(hexStr.Substring(13, 2), HEX_BASE));
                        hexData.Add(Convert.ToByte(hexStr.Substring(15, 2), HEX_BASE));
                    }
                    else
                    {
                        // The line number in the message counts from 1.
                        throw new InvalidDataException(string.Format("Invalid data in line {0}!", i + 1));
                    }
                }
            }

            return hexData.ToArray();
        }

        private byte[] GetBankData(Bank bank)
        {
            List<byte> bankData = new List<byte>(BANK_DATA_LENGHT);

            // Records go out in Patch0 to Patch7 order, 8 × 36 = 288 bytes, and every patch gets
            // the same bank-wide compatibility flag.
            bankData.AddRange(GetPatchData(bank.Patch0, bank.eTap2HWCompatibility));
            bankData.AddRange(GetPatchData(bank.Patch1, bank.eTap2HWCompatibility));
            bankData.AddRange(GetPatchData(bank.Patch2, bank.eTap2HWCompatibility));
            bankData.AddRange(GetPatchData(bank.Patch3, bank.eTap2HWCompatibility));
            bankData.AddRange(GetPatchData(bank.Patch4, bank.eTap2HWCompatibility));
            bankData.AddRange(GetPatchData(bank.Patch5, bank.eTap2HWCompatibility));
            bankData.AddRange(GetPatchData(bank.Patch6, bank.eTap2HWCompatibility));
            bankData.AddRange(GetPatchData(bank.Patch7, bank.eTap2HWCompatibility));

            return bankData.ToArray();
        }

        /// <summary>
        /// Layout: 1 zero byte, 16 name bytes, 1 compatibility flag, three 5-byte pot names, then
        /// three pot values: 1 + 16 + 1 + 15 + 3 = 36. Each name is padded with spaces and cut to its
        /// field, so the record stays 36 bytes. Non-ASCII characters become '?'.
        /// </summary>
        private byte[] GetPatchData(Patch patch, bool eTap2HWCompatible)
        {
            List<byte> patchData = new List<byte>(PATCH_DATA_LENGTH);

            patchData.Add(0x00);
            patchData.AddRange(Encoding.ASCII.GetBytes(patch.Name.PadRight(PATCH_NAME_LENGTH).Substring(0, PATCH_NAME_LENGTH)));
            // The flag byte is 1 when the bank is marked compatible and 0 otherwise.
            patchData.Add(eTap2HWCompatible ? PATCH_COMPATIBLE_VALUE : PATCH_INCOMPATIBLE_VALUE);
            patchData.AddRange(Encoding.ASCII.GetBytes(patch.Pot1Name.PadRight(POT_NAME_LENGTH).Substring(0, POT_NAME_LENGTH)));
            patchData.AddRange(Encoding.ASCII.GetBytes(patch.Pot2Name.PadRight(POT_NAME_LENGTH).Substring(0, POT_NAME_LENGTH)));
            patchData.AddRange(Encoding.ASCII.GetBytes(patch.Pot3Name.PadRight(POT_NAME_LENGTH).Substring(0, POT_NAME_LENGTH)));
            patchData.Add(patch.Pot1Value);
            // The same flag picks which stored value fills the second pot byte: Pot2CompValue when
            // set, Pot2Value when not.
            patchData.Add(eTap2HWCompatible ? patch.Pot2CompValue : patch.Pot2Value);
            patchData.Add(patch.Pot3Value);

            return patchData.ToArray();
        }

        public event ProgressChangedEventHandler LoadingProgressChanged;

        private void RaiseProgressChanged(ProgressChangedEventArgs e)
        {
            // With no subscribers the event is null, so the check avoids a NullReferenceException.
            if (LoadingProgressChanged != null)
                LoadingProgressChanged(this, e);
        }

        private void RaiseProgressChanged(int progressPercentage, string progressMessage)
        {
            RaiseProgressChanged(new ProgressChangedEventArgs(progressPercentage, progressMessage));
        }
    }
}
