using System;
using GalaSoft.MvvmLight.Messaging;

namespace JalmeNo.Messages
{
    /// <summary>
    /// An error raised by a write, sent by WriteViewModel and shown by MainViewModel.
    /// </summary>
    public class ExceptionMessage : GenericMessage<Exception>
    {
        public ExceptionMessage(Exception content)
            : base(content)
        {
        }
    }
}
