/*
 * Models a field source and stores the coil currents and frequencies reported for each axis.
 * Values arrive through HandleMessage, which copies them from a CurrentAndFrequency message and
 * then calls the base handler for every message type. The message-based constructor, which
 * Device3DCollection uses for unknown sources, handles its creating message at once, so a new
 * source starts with that message's values.
 */
namespace Brirorex.Models.DeviceData
{
	public class Device3DSource : Device3D_base
	{
		private float _xCurrent = 0.0f;
		private float _yCurrent = 0.0f;
		private float _zCurrent = 0.0f;

		private float _xFrequency = 0.0f;
		private float _yFrequency = 0.0f;
		private float _zFrequency = 0.0f;
		

		/// <summary>
		/// Each current and frequency property is a plain pass-through to its backing field, with
		/// no checks or change notification.
		/// </summary>
		public float XCurrent { 
			get { return _xCurrent; }
			set {
				_xCurrent = value;
			}
		}
		public float YCurrent {
			get { return _yCurrent; }
			set {
				_yCurrent = value;
			}
		}
		public float ZCurrent {
			get { return _zCurrent; }
			set
			{
				_zCurrent = value;
			}
		}

		public float XFrequency {
			get { return _xFrequency; }
			set {
				_xFrequency = value;
			}
		}
		public float YFrequency {
			get { return _yFrequency; }
			set {
				_yFrequency = value;
			}
		}
		public float ZFrequency {
			get { return _zFrequency; }
			set {
				_zFrequency = value;
			}
		}



		void init()
		{
		}

		public Device3DSource(uint Uid, string Theme) : base(Uid, Theme, ModelType.source)
		{
			init();
		}

		public Device3DSource(IDeviceMessage message, string Theme) : base(message.From.Uid, Theme, ModelType.source)
		{
			init();
			// init is empty, so the creating message supplies the first current and frequency
			// values.
			HandleMessage(message);
		}

		public override string ToString()
		{
			var returnString = "Source [" + Uid.ToString() + "]";
			// The USB part is added only when the serial is not an empty string.
			if (USBCommSerialNumber != "")
				returnString += "\tUSB [" + USBCommSerialNumber + "]";
			return returnString;
		}

		/// <summary>
		/// Copies the values of a CurrentAndFrequency message. The base handler still runs
		/// afterwards for every message type.
		/// </summary>
		public override bool HandleMessage(IDeviceMessage message)
		{
			// The exact runtime type is looked up, so a type missing from DictTypeToEnumeration
			// leaves all six values unchanged.
			if (Messages.DictTypeToEnumeration.TryGetValue(message.GetType(),out var messageType) && messageType == Messages.MessageType.CurrentAndFrequency)
			{
				var msg = (CurrentAndFrequency)message;
				XCurrent		= msg.XCurrent;
				YCurrent		= msg.YCurrent;
				ZCurrent		= msg.ZCurrent;
				XFrequency	= msg.XFrequency;
				YFrequency	= msg.YFrequency;
				ZFrequency	= msg.ZFrequency;
			} 
			return base.HandleMessage(message);
		}

	}
}
