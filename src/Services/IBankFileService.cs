/*
 * Contract for loading and saving a bank at a file path, with results or errors passed to
 * callbacks.
 */
using JalmeNo.Models;
using System;

namespace JalmeNo.Services
{
    public interface IBankFileService
    {
        void LoadBank(string path, Action<Bank, Exception> callback);

        void SaveBank(string path, Bank bank, Action<Exception> callback);
    }
}
