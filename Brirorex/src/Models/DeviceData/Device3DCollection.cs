/*
 * Holds the 3D devices and routes each incoming device message to them, creating a device when
 * none accepts it. A device matches a message by Uid and by USB serial number, which travels as
 * the message Context cast to string. A sensor's first PositionQuaternion for a new source
 * replaces that sensor's SourceID 0 entries. A CurrentAndFrequency message from an unknown source
 * creates a Device3DSource from that message.
 */
using Brirorex.ViewModels;using System;using System.Collections.ObjectModel;using System.Diagnostics;using System.Linq;using System.Windows.Media.Media3D;

namespace Brirorex.Models.DeviceData
{
	public class Device3DCollection : ObservableCollection<Device3D_base>
	{
		public Device3DCollection()
		{

		}

		public void HandleMessage(IDeviceMessage message, string theme)
		{


			bool handled = false;
			// The |= keeps the loop going after the first success, so every device with this Uid
			// and serial receives the message; handled ends true if any of them returned true.
			foreach (var item in this)
				if (item.Uid == message.From.Uid && item.USBCommSerialNumber == (string)message.Context)
					handled |= item.HandleMessage(message);

			if (!handled)
			{
				Messages.MessageType messageType;
				switch (message.From.DeviceType)
				{
					case DeviceType.Sensor:
						if (Messages.DictTypeToEnumeration.TryGetValue(message.GetType(),out messageType) && messageType == Messages.MessageType.PositionQuaternion)
						{
							var posQuat = (PositionQuaternion)message;
							if (this.Where(d => (posQuat.From.Uid == d.Uid) && (d.SourceID == posQuat.SourceID) && d.USBCommSerialNumber == (string)posQuat.Context).Count() == 0)
							{
								// Entries for this Uid with SourceID 0 are dropped whatever their
								// USB serial, so the source-specific sensor takes their place.
								var singleSensor = this.Where(d => (posQuat.From.Uid == d.Uid) && (d.SourceID == 0));

								if (singleSensor.Count() > 0)
								{
									// ToList copies the matches first, because removing from the
									// collection while enumerating the lazy Where over it would
									// invalidate the enumerator.
									foreach (var single in singleSensor.ToList())
										this.Remove(single);
								}

								Device3D_base device3D = new Device3DSensor(posQuat.From.Uid, posQuat.SourceID, theme);
								device3D.USBCommSerialNumber = (string)posQuat.Context;
								this.Add(device3D);
							}
						}
						else
						{
							// Any sensor message that is not a PositionQuaternion is treated as a
							// Calibration here.
							var cal = (Calibration)message;
							if (this.Where(d => (message.From.Uid == d.Uid) && (d.USBCommSerialNumber == (string)cal.Context)).Count() == 0)
							{
								Device3D_base device3D = new Device3DSensor(message.From.Uid, theme);
								device3D.USBCommSerialNumber = (string)cal.Context;
								this.Add(device3D);
							}
						}
						break;
					case DeviceType.Source:
						var curFreq = (CurrentAndFrequency)message;
						if(this.Where(d => (message.From.Uid == d.Uid) && ( d.USBCommSerialNumber == (string)curFreq.Context)).Count()==0)
						{
							Device3D_base device3D = new Device3DSource(message, theme);
							device3D.USBCommSerialNumber = (string)message.Context;
							this.Add(device3D);
						}
							
						break;
					case DeviceType.AnimatedSensor:
						this.Add(new Device3DAnimated(message.From.Uid, theme));
						break;
				}
			}



		}

	}
}
