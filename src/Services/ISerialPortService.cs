/*
 * Contract for a disposable serial port writer: choose a port by name, write bytes asynchronously
 * with progress events and a completion callback, or cancel the write.
 */
using JalmeNo.Models;
using System;
using System.ComponentModel;

namespace JalmeNo.Services
{
    public interface ISerialPortService : IDisposable
    {
        event ProgressChangedEventHandler WritingProgressChanged;

        void WriteAsync(byte[] data, Action<Exception> callback);

        void Cancel();

        string[] GetPortNames();

        string PortName { get; }

        void SetPortName(string portName);
    }
}
