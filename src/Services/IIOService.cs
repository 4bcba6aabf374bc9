/*
 * Contract for user dialogs: choosing a file to open or save, showing an error or the about box,
 * and asking for confirmation.
 */
using System;

namespace JalmeNo.Services
{
    public interface IIOService
    {
        string OpenFileDialog(string defaultExt, string filter);

        string SaveFileDialog(string defaultExt, string filter);

        void ErrorDialog(Exception e);

        void AboutDialog();

        bool ConfirmationDialog(string message, string caption);
    }
}
