using System;
using JalmeNo.Models;
using JalmeNo.Services;

namespace JalmeNo.Design
{
    /// <summary>
    /// Design-time stand-in for BankFileService: touches no file, loads a new bank and saves
    /// nothing.
    /// </summary>
    public class DesignBankFileService : IBankFileService
    {
        public void LoadBank(string path, Action<Bank, Exception> callback)
        {
            callback(new Bank(), null);
        }

        public void SaveBank(string path, Bank bank, Action<Exception> callback)
        {
            callback(null);
        }
    }
}
