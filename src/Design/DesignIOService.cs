using System;
using JalmeNo.Services;

namespace JalmeNo.Design
{
    /// <summary>
    /// Design-time stand-in for IOService: opens no dialog and answers as if each were cancelled.
    /// </summary>
    public class DesignIOService : IIOService
    {
        public string OpenFileDialog(string defaultExt, string filter)
        {
            return null;
        }

        public string SaveFileDialog(string defaultExt, string filter)
        {
            return null;
        }

        public void ErrorDialog(Exception e)
        {
        }

        public void AboutDialog()
        {
        }

        public bool ConfirmationDialog(string message, string caption)
        {
            return false;
        }
    }
}
