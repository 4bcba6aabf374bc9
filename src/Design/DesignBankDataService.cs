using System;
using System.ComponentModel;
using JalmeNo.Models;
using JalmeNo.Services;

namespace JalmeNo.Design
{
    /// <summary>
    /// Design-time stand-in for BankDataService: reads no hex file and gives an empty image.
    /// </summary>
    public class DesignBankDataService : IBankDataService
    {
        public void GetData(Bank bank, Action<byte[], Exception> callback)
        {
            callback(new byte[4384], null);
        }

        public event ProgressChangedEventHandler LoadingProgressChanged
        {
            add { }
            remove { }
        }
    }
}
