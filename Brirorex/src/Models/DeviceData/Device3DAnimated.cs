/*
 * Produces a synthetic moving sensor. Six SignalGenerator instances are used: sine waves for the
 * three position axes and sawtooth waves for the three rotation axes. A System.Timers.Timer
 * samples them every 10 ms and packs the values into a PositionXYZRPY message raised through
 * OnMessageRecieved. The constructor runs init, which sets the generator amplitudes and
 * frequencies before starting the timer, so the first tick already uses them. Stop halts the base
 * device and then the timer.
 */
using Brirorex.Controls;using Brirorex.Helpers;using System;

namespace Brirorex.Models.DeviceData
{
	public class Device3DAnimated : Device3D_base
	{
		/// <summary>
		/// Raised from the timer's Elapsed handler, which System.Timers.Timer runs on a thread-pool
		/// thread, so subscribers are not called on the UI thread.
		/// </summary>
		public event MessageRecieved_eventHandler OnMessageRecieved;
		public System.Timers.Timer updateTimer { get; set; }


		public SignalGenerator PositionSignalX { get => positionSignalX; set => positionSignalX = value; }
		public SignalGenerator PositionSignalY { get => positionSignalY; set => positionSignalY = value; }
		public SignalGenerator PositionSignalZ { get => positionSignalZ; set => positionSignalZ = value; }

		public SignalGenerator RotationSignalX { get => rotationSignalX; set => rotationSignalX = value; }
		public SignalGenerator RotationSignalY { get => rotationSignalY; set => rotationSignalY = value; }
		public SignalGenerator RotationSignalZ { get => rotationSignalZ; set => rotationSignalZ = value; }




		private SignalGenerator positionSignalX = new SignalGenerator(SignalGenerator.Waveform.Sine);
		private SignalGenerator positionSignalY = new SignalGenerator(SignalGenerator.Waveform.Sine);
		private SignalGenerator positionSignalZ = new SignalGenerator(SignalGenerator.Waveform.Sine);

		private SignalGenerator rotationSignalX = new SignalGenerator(SignalGenerator.Waveform.Sawtooth);
		private SignalGenerator rotationSignalY = new SignalGenerator(SignalGenerator.Waveform.Sawtooth);
		private SignalGenerator rotationSignalZ = new SignalGenerator(SignalGenerator.Waveform.Sawtooth);


		void init()
		{
			PositionSignalX.Amplitude = 300;
			PositionSignalY.Amplitude = 300;
			PositionSignalZ.Amplitude = 200;

			PositionSignalX.Frequency = 0.2f;
			PositionSignalY.Frequency = 0.1f;
			PositionSignalZ.Frequency = 0.05f;


			// All three rotation generators get the same amplitude of π; only their frequencies
			// differ.
			RotationSignalZ.Amplitude = (float)Math.PI;
			RotationSignalY.Amplitude = (float)Math.PI;
			RotationSignalX.Amplitude = (float)Math.PI;

			RotationSignalZ.Frequency = 0.2f;
			RotationSignalY.Frequency = 0.01f;
			RotationSignalX.Frequency = 0.06f;


			updateTimer = new System.Timers.Timer(10);
			updateTimer.Elapsed += (s, e) =>
			{
				// Each tick reads all six generators afresh and tags the message with
				// DeviceType.AnimatedSensor and this device's Uid.
				var message = new PositionXYZRPY(new DeviceInfo(DeviceType.AnimatedSensor, Uid), PositionSignalX.GetValue(), PositionSignalY.GetValue(), PositionSignalZ.GetValue(), RotationSignalX.GetValue(), RotationSignalY.GetValue(), RotationSignalZ.GetValue(), 50);
				OnMessageRecieved?.Invoke(this, message);
			};
			updateTimer.Start();
			BatteryLevel = Controls.BatteryStatus.Charging;
		}

		public Device3DAnimated(uint Uid, string Theme) : base(Uid, Theme, ModelType.animatedSensor)
		{
			init();
		}



		public override void Stop()
		{
			base.Stop();
			// The base device is stopped first. Once the timer stops, no further ticks are
			// scheduled, though an Elapsed handler already running may still raise one more
			// message.
			updateTimer.Stop();
		}



		public override string ToString()
		{
			return $"Animated sensor [{Uid.ToString()}]";
		}

		public override bool HandleMessage(IDeviceMessage message)
		{
			return base.HandleMessage(message);

		}
		
	}
}
