/*
 * Pairs each Calibration message from the IoViewModel with the calibration jig's current position
 * and raises CalibrationDataObtained with the combined CalibrationData.
 */
using Brirorex.Models;
using PropertyChanged;
using System;
using System.ComponentModel;

namespace Brirorex.ViewModels
{
    public class CalibrationViewModel : INotifyPropertyChanged
    {

        public delegate void CalibrationDataObtained_eventhandler(object sender, CalibrationData data);
        public event CalibrationDataObtained_eventhandler CalibrationDataObtained;

        public CalibrationViewModel(IoViewModel IoVm, CalibrationJigViewModel CalibrationJigVm)
        {
            // The subscription is made in the constructor and never removed, so this view model
            // stays reachable from IoVm for as long as IoVm lives.
            IoVm.OnMessageReceived += (s, msg) => {
                if (msg is Calibration message)
                {
                    // A reading is emitted only while the jig is connected and has a position;
                    // otherwise the message is dropped, not queued.
                    if (CalibrationJigVm?.Jig?.IsConnected == true)
                    {                        
                        if(CalibrationJigVm.Jig.Position != null)
                        {
                            CalibrationDataObtained?.Invoke(this, new CalibrationData(CalibrationJigVm.Jig.Position, message));
                        }
                    }
                }
            };
        }
        #region Events
        #endregion

        #region INotifyPropertyChanged implementation        
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
