/*
 * Counts incoming messages and estimates two rates for display: messages received per second and
 * lost messages per second, both published through property change notifications. Each call to
 * Count adds the wall-clock time since the previous call and publishes a rate once a full window
 * of 1 / update frequency seconds has passed. Count(byte) first compares the id with the previous
 * one to tally gaps, then calls Count so every id message also counts as received. Rates change
 * only while messages arrive, so after messages stop both properties keep their last value.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Brirorex.Helpers
{
    using System.ComponentModel;
    
    
    public partial class MessageCounter : INotifyPropertyChanged
    {


        public double CountPerSecond
        {
            get { return countPerSecond; }
            set
            {
                if (countPerSecond == value)
                    return;
                countPerSecond = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(CountPerSecond)));
            }
        }
        /// <summary>
        /// Windows per second; the window length is the inverse, so 2 gives a 0.5 s window.
        /// </summary>
        public double msgUpdateFrequency = 1; //updated 1 times per second
        double msgInverseUpdateFrequency => 1d / msgUpdateFrequency;

        public double LostPerSecond
        {
            get { return lostPerSecond; }
            set
            {
                if (lostPerSecond == value)
                    return;
                lostPerSecond = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(LostPerSecond)));
            }
        }

        public double lostUpdateFrequency = 1; //updated 1 times per second
        double lostInverseUpdateFrequency => 1d / lostUpdateFrequency;

        public void Count()
        {
            msgCount++;

            DateTime now = DateTime.Now;
            if (msgLastCount != null)
                msgDt += (now - (DateTime)msgLastCount).TotalSeconds;
            msgLastCount = now;

            // E.g. with a 1 s window and 40 calls spread over 1.02 s, CountPerSecond becomes 40
            // and msgDt keeps 0.02 s toward the next window, since it is reduced by whole windows
            // rather than zeroed; a pause of several windows is dropped at once.
            if (msgDt > msgInverseUpdateFrequency)
            {
                CountPerSecond = msgCount / msgInverseUpdateFrequency;
                msgCount = 0;
                msgDt %= msgInverseUpdateFrequency;
            }
        }
        /// <summary>
        /// The byte cast wraps 255 + 1 to 0, so 255 followed by 0 counts as in sequence; a null
        /// prevMsgId skips the check on the first message.
        /// </summary>
        public void Count(byte msgId) 
        {
            //check for lost messages (well, missing id numbers, to be precise, and ignore loopbacks to 1 from 256)
            if (prevMsgId != null && (byte)(prevMsgId + 1) != msgId)
            {
                //how many messages were lost since last message?
                //byte goes from 0 to 255, so 256 ids before it wraps to 0
                var counter = ((msgId - prevMsgId.Value + 256) % 256) - 1 ;
                
                // E.g. prev 10 and id 13 give (3 + 256) % 256 - 1 = 2 lost; prev 254 and id 0 give
                // 2 % 256 - 1 = 1.
                if (counter == 0)
                {
                    //a gap holds at least one lost id
                    counter = 1;
                }

                lostCount += counter;
            }
            prevMsgId = msgId;

            DateTime now = DateTime.Now;
            if (lostLastCount != null)
                lostDt += (now - (DateTime)lostLastCount).TotalSeconds;
            lostLastCount = now;

            if (lostDt > lostInverseUpdateFrequency)
            {
                LostPerSecond = lostCount / lostInverseUpdateFrequency;
                lostCount = 0;
                lostDt %= lostInverseUpdateFrequency;
            }


            // Called last so the received rate includes this message as well.
            Count();





        }


        public override string ToString()
        {
            // F0 rounds both rates to whole numbers.
            return "CountPerSecond: " + CountPerSecond.ToString("F0") + " LostPerSecond: " + LostPerSecond.ToString("F0");
        }
    }
}
