/*
 * Simulated sensor that publishes whatever position and rotation its properties currently hold. A
 * 10 ms System.Timers.Timer reads them on every tick, scales them and raises a PositionXYZRPY
 * message through OnMessageRecieved.
 */
using System;

namespace Brirorex.Models.DeviceData
{
	public class Device3DSimulated : Device3D_base
	{
		public event MessageRecieved_eventHandler OnMessageRecieved;
		public System.Timers.Timer updateTimer { get; set; }

		public double PositionX { get; set; }
		public double PositionY { get; set; }
		public double PositionZ { get; set; }
		/// <summary>
		/// Each position property is multiplied by this on every tick; PositionX = 0.5 with the
		/// default of 400 sends 200.
		/// </summary>
		public double PositionScale { get; set; } = 400;

		public double RotationX { get; set; }
		public double RotationY { get; set; }
		public double RotationZ { get; set; }

		void init()
		{
			updateTimer = new System.Timers.Timer(10);
			updateTimer.Elapsed += (s, e) =>
			{
				// Rotations are multiplied by π, so RotationZ = 1 sends π. The message is tagged
				// DeviceType.AnimatedSensor.
				var message = new PositionXYZRPY(new DeviceInfo(DeviceType.AnimatedSensor, Uid), PositionX*PositionScale, PositionY*PositionScale, PositionZ*PositionScale, RotationX * Math.PI, RotationY * Math.PI, RotationZ * Math.PI, 50);
				OnMessageRecieved?.Invoke(this, message);
			};
			updateTimer.Start();
		}

		public Device3DSimulated(uint Uid, string Theme) : base(Uid, Theme, ModelType.virtualSensor)
		{
			init();
		}

		public Device3DSimulated(IDeviceMessage message, string Theme) : base(message.From.Uid, Theme, ModelType.virtualSensor)
		{
			init();
			// The timer is already running when the creating message is handled.
			HandleMessage(message);
		}



		public override void Stop()
		{
			base.Stop();
			updateTimer.Stop();
		}

		public override string ToString()
		{
			return "Simulated sensor["+Uid.ToString()+"]";
		}


		/// <summary>
		/// Overrides the base method, so a call through a Device3D_base reference runs this version.
		/// </summary>
		public override bool HandleMessage(IDeviceMessage message)
		{
			return base.HandleMessage(message);
		}

	}
}
