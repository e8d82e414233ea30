using System;

namespace WELRITO.Service.AppService
{
    /// <summary>
    /// State of one device job, raised through CpsServerice.ServiceStateHandler: the channel it
    /// runs on, its state, a message, and progress as Index of Total.
    /// </summary>
    public class ServiceStateEventArgs : EventArgs
    {
        public Guid SGuid { get; set; }

        public ReadWriteRcdbState State { get; set; }

        public string Message { get; set; }

        public int Total { get; set; }

        public int Index { get; set; }
    }
}
