using JalmeNo.Models;
using GalaSoft.MvvmLight.Messaging;

namespace JalmeNo.Messages
{
    /// <summary>
    /// A new bank, sent by MainViewModel whenever its bank is replaced.
    /// </summary>
    public class BankMessage : GenericMessage<Bank>
    {
        public BankMessage(Bank content)
            : base(content)
        {
        }
    }
}
