/*
 * Contract for fetching a bank's data as bytes, with results passed to a callback and progress
 * reported through an event.
 */
using System;
using System.ComponentModel;
using JalmeNo.Models;

namespace JalmeNo.Services
{
    public interface IBankDataService
    {
        void GetData(Bank bank, Action<byte[], Exception> callback);

        event ProgressChangedEventHandler LoadingProgressChanged;
    }
}
