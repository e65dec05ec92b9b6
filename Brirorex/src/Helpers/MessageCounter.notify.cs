/*
 * Holds the counter's backing state and its change notification; the null timestamps and null
 * previous id mark that no message has been seen yet.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Brirorex.Helpers
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    
    
    public partial class MessageCounter : INotifyPropertyChanged
    {

        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;

        private double countPerSecond;

        private double msgCount;

        private double msgDt;

        private DateTime? msgLastCount;

        private double lostPerSecond;

        private double lostCount;

        /// <summary>
        /// Null until the first id arrives, so the first message is never counted as lost.
        /// </summary>
        private byte? prevMsgId;

        private double lostDt;

        private DateTime? lostLastCount;

        protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // Copying to a local keeps the null check and the call on the same delegate even if a
            // handler is removed in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if ((handler != null))
            {
                handler(this, eventArgs);
            }
        }
    }
}
