/*
 * Stands in for the serial port service at design time: the progress event drops its handlers, a
 * write sends nothing and reports success through its callback at once, and the port list is two
 * fixed sample names.
 */
using System;
using System.ComponentModel;
using JalmeNo.Services;

namespace JalmeNo.Design
{
    /// <summary>
    /// Design-time stand-in for SerialPortService: lists sample ports and opens none.
    /// </summary>
    public class DesignSerialPortService : ISerialPortService
    {
        public event ProgressChangedEventHandler WritingProgressChanged
        {
            add { }
            remove { }
        }

        public void WriteAsync(byte[] data, Action<Exception> callback)
        {
            callback(null);
        }

        public void Cancel()
        {
        }

        public string[] GetPortNames()
        {
            return new[] { "COM1", "COM2" };
        }

        /// <summary>
        /// Holds whatever SetPortName was last given.
        /// </summary>
        public string PortName { get; private set; }

        public void SetPortName(string portName)
        {
            PortName = portName;
        }

        public void Dispose()
        {
        }
    }
}
