using GalaSoft.MvvmLight.Messaging;

namespace JalmeNo.Messages
{
    /// <summary>
    /// Whether a write is running, sent by WriteViewModel so the other view models lock their input.
    /// </summary>
    public class BusyMessage : GenericMessage<bool>
    {
        public BusyMessage(bool content)
            : base(content)
        {
        }
    }
}
