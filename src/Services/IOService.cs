/*
 * Wraps the Microsoft.Win32 file dialogs and WPF message boxes behind IIOService so view models
 * can ask for file paths, show errors, open the about window and ask yes/no questions. Each call
 * blocks until its dialog closes. The file dialogs return the chosen path, or null when the user
 * cancels or closes the dialog.
 */
using System;
using System.Windows;
using JalmeNo.Views;
using Microsoft.Win32;

namespace JalmeNo.Services
{
    public class IOService : IIOService
    {
        public string OpenFileDialog(string defaultExt, string filter)
        {
            string path = null;
            var fileDialog = new OpenFileDialog();
            fileDialog.DefaultExt = defaultExt;
            fileDialog.Filter = filter;

            bool? result = fileDialog.ShowDialog();

            // ShowDialog gives true only when the user confirms a file; false or null leaves path
            // null.
            if (result != null && result.Value == true)
                path = fileDialog.FileName;

            return path;
        }

        public string SaveFileDialog(string defaultExt, string filter)
        {
            string path = null;
            var fileDialog = new SaveFileDialog();
            fileDialog.DefaultExt = defaultExt;
            fileDialog.Filter = filter;

            bool? result = fileDialog.ShowDialog();

            if (result != null && result.Value == true)
                path = fileDialog.FileName;

            return path;
        }

        public void ErrorDialog(Exception error)
        {
            // Only the exception's Message is shown, so the wrapper messages set by the services
            // are what the user reads.
            MessageBox.Show(error.Message,
                "Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }

        public void AboutDialog()
        {
            var aboutView = new AboutView();
            aboutView.ShowDialog();
        }

        /// <summary>
        /// True only for Yes; No or closing the box gives false.
        /// </summary>
        public bool ConfirmationDialog(string message, string caption)
        {
            return MessageBox.Show(message,
                caption,
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning) == MessageBoxResult.Yes;
        }
    }
}
