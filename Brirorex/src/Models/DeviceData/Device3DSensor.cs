/*
 * Keeps per-channel calibration readings for a physical sensor, with a sliding-window mean and
 * standard deviation for each value. HandleMessage passes Calibration messages to UpdateBField,
 * then always defers to the base handler. Each of the three channels X, Y and Z has its own queue
 * of recent samples, a running sum of six fields, and six StandardDeviation accumulators. Samples
 * are added on arrival and the oldest is removed once the queue grows past
 * DevicesViewModel.Singleton.SlidingWindowSampleWidth. A change of that width clears every
 * channel's window before the new sample is counted.
 */
using Brirorex.ViewModels;using System;using System.Collections.Generic;using System.Diagnostics;

namespace Brirorex.Models.DeviceData
{
	public class Device3DSensor : Device3D_base
	{
		/// <summary>
		/// Latest raw CalibrationData for each channel, overwritten on every Calibration message
		/// for that channel.
		/// </summary>
		public Calibration.CalibrationData Channel_X { get; set; }
		public Calibration.CalibrationData Channel_Y { get; set; }
		public Calibration.CalibrationData Channel_Z { get; set; }

		/// <summary>
		/// Window mean and standard deviation are published only after the queue first grows past
		/// the window width. Until then they keep their value from construction or from the last
		/// reset.
		/// </summary>
		public Calibration.CalibrationData Channel_X_SlidingWindow { get; set; }
		public Calibration.CalibrationData Channel_X_SlidingWindowSD { get; set; }
		/// <summary>
		/// Counts X-channel samples while the X window is still filling. It stops at the window
		/// width, since every later X sample removes one, and it is reset to 0 when the width
		/// changes.
		/// </summary>
		public int BFieldSampleCount { get; set; }

		public Calibration.CalibrationData Channel_Y_SlidingWindow { get; set; }
		public Calibration.CalibrationData Channel_Y_SlidingWindowSD { get; set; }

		public Calibration.CalibrationData Channel_Z_SlidingWindow { get; set; }
		public Calibration.CalibrationData Channel_Z_SlidingWindowSD { get; set; }
		
		public Device3DSensor(uint Uid, string Theme) : base(Uid, Theme, ModelType.sensor)
		{

		}

		/// <summary>
		/// Used for sensors that report a SourceID; Device3DCollection creates them from
		/// PositionQuaternion messages.
		/// </summary>
		public Device3DSensor(uint Uid, byte SourceId, string Theme) : base(Uid, SourceId, Theme, ModelType.sensor)
		{

		}

		
		
		/// <summary>
		/// The queue holds exactly the samples the running sum and the six accumulators currently
		/// include. Every enqueue is matched by additions and every dequeue by subtractions, so all
		/// three stay in step.
		/// </summary>
		Queue<Calibration.CalibrationData> Channel_X_SlidingWindowSamples = new Queue<Calibration.CalibrationData>();
		Calibration.CalibrationData channelXSum = new Calibration.CalibrationData();
		StandardDeviation sdChannelX_BField_XAxis = new StandardDeviation();
		StandardDeviation sdChannelX_BField_YAxis = new StandardDeviation();
		StandardDeviation sdChannelX_BField_ZAxis = new StandardDeviation();
		StandardDeviation sdChannelX_CoilCurrentX = new StandardDeviation();
		StandardDeviation sdChannelX_CoilCurrentY = new StandardDeviation();
		StandardDeviation sdChannelX_CoilCurrentZ = new StandardDeviation();

		/// <summary>
		/// Y channel state, mirroring the X channel fields.
		/// </summary>
		Queue<Calibration.CalibrationData> Channel_Y_SlidingWindowSamples = new Queue<Calibration.CalibrationData>();
		Calibration.CalibrationData channelYSum = new Calibration.CalibrationData();
		StandardDeviation sdChannelY_BField_XAxis = new StandardDeviation();
		StandardDeviation sdChannelY_BField_YAxis = new StandardDeviation();
		StandardDeviation sdChannelY_BField_ZAxis = new StandardDeviation();
		StandardDeviation sdChannelY_CoilCurrentX = new StandardDeviation();
		StandardDeviation sdChannelY_CoilCurrentY = new StandardDeviation();
		StandardDeviation sdChannelY_CoilCurrentZ = new StandardDeviation();

		/// <summary>
		/// Z channel state, mirroring the X channel fields.
		/// </summary>
		Queue<Calibration.CalibrationData> Channel_Z_SlidingWindowSamples = new Queue<Calibration.CalibrationData>();
		Calibration.CalibrationData channelZSum = new Calibration.CalibrationData();
		StandardDeviation sdChannelZ_BField_XAxis = new StandardDeviation();
		StandardDeviation sdChannelZ_BField_YAxis = new StandardDeviation();
		StandardDeviation sdChannelZ_BField_ZAxis = new StandardDeviation();
		StandardDeviation sdChannelZ_CoilCurrentX = new StandardDeviation();
		StandardDeviation sdChannelZ_CoilCurrentY = new StandardDeviation();
		StandardDeviation sdChannelZ_CoilCurrentZ = new StandardDeviation();

		public override string ToString()
		{
			var returnString = "Sensor [" + Uid.ToString() + "]";
			// The source part is added only for a non-zero SourceID, and the USB part only when
			// the serial is not an empty string. A sensor with Uid 5, SourceID 2 and serial "abc"
			// gives "Sensor [5]\tSource [2]\tUSB [abc]".
			if (SourceID != 0)
				returnString += "\tSource [" + SourceID.ToString() + "]";
			if (USBCommSerialNumber != "")
				returnString += "\tUSB [" + USBCommSerialNumber + "]";

			return returnString;
		}


		/// <summary>
		/// Starts at 0, so the first call with a non-zero width runs the reset branch once.
		/// </summary>
		private int prevSlidingWindowSampleWidth = 0;
		protected void UpdateBField(Calibration m)
		{
			// A width change throws away all three channels' windows, sums, accumulators and
			// published results. The current sample then becomes the first of the new window,
			// because the reset runs before the switch.
			if (DevicesViewModel.Singleton.SlidingWindowSampleWidth != prevSlidingWindowSampleWidth)
			{
				prevSlidingWindowSampleWidth = DevicesViewModel.Singleton.SlidingWindowSampleWidth;

				BFieldSampleCount = 0;
				Channel_X_SlidingWindow = new Calibration.CalibrationData();
				Channel_X_SlidingWindowSD = new Calibration.CalibrationData();
				Channel_X_SlidingWindowSamples.Clear();
				
				Channel_Y_SlidingWindow = new Calibration.CalibrationData();
				Channel_Y_SlidingWindowSD = new Calibration.CalibrationData();
				Channel_Y_SlidingWindowSamples.Clear();

				Channel_Z_SlidingWindow = new Calibration.CalibrationData();
				Channel_Z_SlidingWindowSD = new Calibration.CalibrationData();
				Channel_Z_SlidingWindowSamples.Clear();

				channelXSum = new Calibration.CalibrationData();
				channelYSum = new Calibration.CalibrationData();
				channelZSum = new Calibration.CalibrationData();

				sdChannelX_BField_XAxis.Reset();
				sdChannelX_BField_YAxis.Reset();
				sdChannelX_BField_ZAxis.Reset();
				sdChannelX_CoilCurrentX.Reset();
				sdChannelX_CoilCurrentY.Reset();
				sdChannelX_CoilCurrentZ.Reset();
				
				sdChannelY_BField_XAxis.Reset();
				sdChannelY_BField_YAxis.Reset();
				sdChannelY_BField_ZAxis.Reset();
				sdChannelY_CoilCurrentX.Reset();
				sdChannelY_CoilCurrentY.Reset();
				sdChannelY_CoilCurrentZ.Reset();

				sdChannelZ_BField_XAxis.Reset();
				sdChannelZ_BField_YAxis.Reset();
				sdChannelZ_BField_ZAxis.Reset();
				sdChannelZ_CoilCurrentX.Reset();
				sdChannelZ_CoilCurrentY.Reset();
				sdChannelZ_CoilCurrentZ.Reset();
			}

			// Each message updates only the channel it names; the other two channels' windows are
			// left untouched.
			switch (m.Channel)
			{
				case Calibration.SensorChannel.X:
					Channel_X = m.Data;

					// The new sample is added to the queue, the sum and the accumulators before
					// the width check, so the queue briefly holds width + 1 samples.
					Channel_X_SlidingWindowSamples.Enqueue(m.Data);
					channelXSum.BField_XAxis += m.Data.BField_XAxis;
					channelXSum.BField_YAxis += m.Data.BField_YAxis;
					channelXSum.BField_ZAxis += m.Data.BField_ZAxis;
					channelXSum.CoilCurrent_X += m.Data.CoilCurrent_X;
					channelXSum.CoilCurrent_Y += m.Data.CoilCurrent_Y;
					channelXSum.CoilCurrent_Z += m.Data.CoilCurrent_Z;

					sdChannelX_BField_XAxis.AddMeasurement(m.Data.BField_XAxis);
					sdChannelX_BField_YAxis.AddMeasurement(m.Data.BField_YAxis);
					sdChannelX_BField_ZAxis.AddMeasurement(m.Data.BField_ZAxis);
					sdChannelX_CoilCurrentX.AddMeasurement(m.Data.CoilCurrent_X);
					sdChannelX_CoilCurrentY.AddMeasurement(m.Data.CoilCurrent_Y);
					sdChannelX_CoilCurrentZ.AddMeasurement(m.Data.CoilCurrent_Z);

					// With width 3 and BField_XAxis samples 2, 4, 6, 8, the first three leave the
					// queue at 3 or fewer and publish nothing. The fourth makes the count 4 and
					// the sum 20; dequeuing 2 leaves a sum of 18 over 3 samples, so the mean is 6.
					// In the else branch, taken while the queue has not passed the width,
					// BFieldSampleCount is incremented.
					if (Channel_X_SlidingWindowSamples.Count > DevicesViewModel.Singleton.SlidingWindowSampleWidth)
					{
						// The oldest sample is subtracted from the sum and removed from each
						// accumulator, so both again cover only the samples still queued.
						var oldTestPoint = Channel_X_SlidingWindowSamples.Dequeue();
						channelXSum.BField_XAxis -= oldTestPoint.BField_XAxis;
						channelXSum.BField_YAxis -= oldTestPoint.BField_YAxis;
						channelXSum.BField_ZAxis -= oldTestPoint.BField_ZAxis;
						channelXSum.CoilCurrent_X -= oldTestPoint.CoilCurrent_X;
						channelXSum.CoilCurrent_Y -= oldTestPoint.CoilCurrent_Y;
						channelXSum.CoilCurrent_Z -= oldTestPoint.CoilCurrent_Z;

						sdChannelX_BField_XAxis.RemoveMeasurement(oldTestPoint.BField_XAxis);
						sdChannelX_BField_YAxis.RemoveMeasurement(oldTestPoint.BField_YAxis);
						sdChannelX_BField_ZAxis.RemoveMeasurement(oldTestPoint.BField_ZAxis);
						sdChannelX_CoilCurrentX.RemoveMeasurement(oldTestPoint.CoilCurrent_X);
						sdChannelX_CoilCurrentY.RemoveMeasurement(oldTestPoint.CoilCurrent_Y);
						sdChannelX_CoilCurrentZ.RemoveMeasurement(oldTestPoint.CoilCurrent_Z);

						// The mean is computed after the dequeue, so the divisor equals the window
						// width.
						var mean = new Calibration.CalibrationData();
						mean.BField_XAxis = channelXSum.BField_XAxis / Channel_X_SlidingWindowSamples.Count;
						mean.BField_YAxis = channelXSum.BField_YAxis / Channel_X_SlidingWindowSamples.Count;
						mean.BField_ZAxis = channelXSum.BField_ZAxis / Channel_X_SlidingWindowSamples.Count;
						mean.CoilCurrent_X = channelXSum.CoilCurrent_X / Channel_X_SlidingWindowSamples.Count;
						mean.CoilCurrent_Y = channelXSum.CoilCurrent_Y / Channel_X_SlidingWindowSamples.Count;
						mean.CoilCurrent_Z = channelXSum.CoilCurrent_Z / Channel_X_SlidingWindowSamples.Count;

						Channel_X_SlidingWindow = mean;

						// Each standard deviation comes from its accumulator, which at this point
						// holds the same samples as the queue.
						var sd = new Calibration.CalibrationData();
						sd.BField_XAxis = sdChannelX_BField_XAxis.Get();
						sd.BField_YAxis = sdChannelX_BField_YAxis.Get();
						sd.BField_ZAxis = sdChannelX_BField_ZAxis.Get();
						sd.CoilCurrent_X = sdChannelX_CoilCurrentX.Get();
						sd.CoilCurrent_Y = sdChannelX_CoilCurrentY.Get();
						sd.CoilCurrent_Z = sdChannelX_CoilCurrentZ.Get();

						Channel_X_SlidingWindowSD = sd;

					}
					else
						BFieldSampleCount++;


					break;

				// Same as the X case, except that BFieldSampleCount is not touched.
				case Calibration.SensorChannel.Y:
					Channel_Y = m.Data;

					Channel_Y_SlidingWindowSamples.Enqueue(m.Data);
					channelYSum.BField_XAxis += m.Data.BField_XAxis;
					channelYSum.BField_YAxis += m.Data.BField_YAxis;
					channelYSum.BField_ZAxis += m.Data.BField_ZAxis;
					channelYSum.CoilCurrent_X += m.Data.CoilCurrent_X;
					channelYSum.CoilCurrent_Y += m.Data.CoilCurrent_Y;
					channelYSum.CoilCurrent_Z += m.Data.CoilCurrent_Z;

					sdChannelY_BField_XAxis.AddMeasurement(m.Data.BField_XAxis);
					sdChannelY_BField_YAxis.AddMeasurement(m.Data.BField_YAxis);
					sdChannelY_BField_ZAxis.AddMeasurement(m.Data.BField_ZAxis);
					sdChannelY_CoilCurrentX.AddMeasurement(m.Data.CoilCurrent_X);
					sdChannelY_CoilCurrentY.AddMeasurement(m.Data.CoilCurrent_Y);
					sdChannelY_CoilCurrentZ.AddMeasurement(m.Data.CoilCurrent_Z);

					// Y-channel results are published only when the queue passes the width,
					// exactly as for X.
					if (Channel_Y_SlidingWindowSamples.Count > DevicesViewModel.Singleton.SlidingWindowSampleWidth)
					{
						var oldTestPoint = Channel_Y_SlidingWindowSamples.Dequeue();
						channelYSum.BField_XAxis -= oldTestPoint.BField_XAxis;
						channelYSum.BField_YAxis -= oldTestPoint.BField_YAxis;
						channelYSum.BField_ZAxis -= oldTestPoint.BField_ZAxis;
						channelYSum.CoilCurrent_X -= oldTestPoint.CoilCurrent_X;
						channelYSum.CoilCurrent_Y -= oldTestPoint.CoilCurrent_Y;
						channelYSum.CoilCurrent_Z -= oldTestPoint.CoilCurrent_Z;

						sdChannelY_BField_XAxis.RemoveMeasurement(oldTestPoint.BField_XAxis);
						sdChannelY_BField_YAxis.RemoveMeasurement(oldTestPoint.BField_YAxis);
						sdChannelY_BField_ZAxis.RemoveMeasurement(oldTestPoint.BField_ZAxis);
						sdChannelY_CoilCurrentX.RemoveMeasurement(oldTestPoint.CoilCurrent_X);
						sdChannelY_CoilCurrentY.RemoveMeasurement(oldTestPoint.CoilCurrent_Y);
						sdChannelY_CoilCurrentZ.RemoveMeasurement(oldTestPoint.CoilCurrent_Z);

						var mean = new Calibration.CalibrationData();
						mean.BField_XAxis = channelYSum.BField_XAxis / Channel_Y_SlidingWindowSamples.Count;
						mean.BField_YAxis = channelYSum.BField_YAxis / Channel_Y_SlidingWindowSamples.Count;
						mean.BField_ZAxis = channelYSum.BField_ZAxis / Channel_Y_SlidingWindowSamples.Count;
						mean.CoilCurrent_X = channelYSum.CoilCurrent_X / Channel_Y_SlidingWindowSamples.Count;
						mean.CoilCurrent_Y = channelYSum.CoilCurrent_Y / Channel_Y_SlidingWindowSamples.Count;
						mean.CoilCurrent_Z = channelYSum.CoilCurrent_Z / Channel_Y_SlidingWindowSamples.Count;

						Channel_Y_SlidingWindow = mean;

						var sd = new Calibration.CalibrationData();
						sd.BField_XAxis = sdChannelY_BField_XAxis.Get();
						sd.BField_YAxis = sdChannelY_BField_YAxis.Get();
						sd.BField_ZAxis = sdChannelY_BField_ZAxis.Get();
						sd.CoilCurrent_X = sdChannelY_CoilCurrentX.Get();
						sd.CoilCurrent_Y = sdChannelY_CoilCurrentY.Get();
						sd.CoilCurrent_Z = sdChannelY_CoilCurrentZ.Get();
						
						Channel_Y_SlidingWindowSD = sd;

					}
					break;

				// Same as the X case, except that BFieldSampleCount is not touched.
				case Calibration.SensorChannel.Z:
					Channel_Z = m.Data;

					Channel_Z_SlidingWindowSamples.Enqueue(m.Data);
					
					channelZSum.BField_XAxis += m.Data.BField_XAxis;
					channelZSum.BField_YAxis += m.Data.BField_YAxis;
					channelZSum.BField_ZAxis += m.Data.BField_ZAxis;
					channelZSum.CoilCurrent_X += m.Data.CoilCurrent_X;
					channelZSum.CoilCurrent_Y += m.Data.CoilCurrent_Y;
					channelZSum.CoilCurrent_Z += m.Data.CoilCurrent_Z;

					sdChannelZ_BField_XAxis.AddMeasurement(m.Data.BField_XAxis);
					sdChannelZ_BField_YAxis.AddMeasurement(m.Data.BField_YAxis);
					sdChannelZ_BField_ZAxis.AddMeasurement(m.Data.BField_ZAxis);
					sdChannelZ_CoilCurrentX.AddMeasurement(m.Data.CoilCurrent_X);
					sdChannelZ_CoilCurrentY.AddMeasurement(m.Data.CoilCurrent_Y);
					sdChannelZ_CoilCurrentZ.AddMeasurement(m.Data.CoilCurrent_Z);

					// Z-channel results are published only when the queue passes the width,
					// exactly as for X.
					if (Channel_Z_SlidingWindowSamples.Count > DevicesViewModel.Singleton.SlidingWindowSampleWidth)
					{
						var oldTestPoint = Channel_Z_SlidingWindowSamples.Dequeue();
						channelZSum.BField_XAxis -= oldTestPoint.BField_XAxis;
						channelZSum.BField_YAxis -= oldTestPoint.BField_YAxis;
						channelZSum.BField_ZAxis -= oldTestPoint.BField_ZAxis;
						channelZSum.CoilCurrent_X -= oldTestPoint.CoilCurrent_X;
						channelZSum.CoilCurrent_Y -= oldTestPoint.CoilCurrent_Y;
						channelZSum.CoilCurrent_Z -= oldTestPoint.CoilCurrent_Z;

						sdChannelZ_BField_XAxis.RemoveMeasurement(oldTestPoint.BField_XAxis);
						sdChannelZ_BField_YAxis.RemoveMeasurement(oldTestPoint.BField_YAxis);
						sdChannelZ_BField_ZAxis.RemoveMeasurement(oldTestPoint.BField_ZAxis);
						sdChannelZ_CoilCurrentX.RemoveMeasurement(oldTestPoint.CoilCurrent_X);
						sdChannelZ_CoilCurrentY.RemoveMeasurement(oldTestPoint.CoilCurrent_Y);
						sdChannelZ_CoilCurrentZ.RemoveMeasurement(oldTestPoint.CoilCurrent_Z);

						var mean = new Calibration.CalibrationData();
						mean.BField_XAxis = channelZSum.BField_XAxis / Channel_Z_SlidingWindowSamples.Count;
						mean.BField_YAxis = channelZSum.BField_YAxis / Channel_Z_SlidingWindowSamples.Count;
						mean.BField_ZAxis = channelZSum.BField_ZAxis / Channel_Z_SlidingWindowSamples.Count;
						mean.CoilCurrent_X = channelZSum.CoilCurrent_X / Channel_Z_SlidingWindowSamples.Count;
						mean.CoilCurrent_Y = channelZSum.CoilCurrent_Y / Channel_Z_SlidingWindowSamples.Count;
						mean.CoilCurrent_Z = channelZSum.CoilCurrent_Z / Channel_Z_SlidingWindowSamples.Count;

						Channel_Z_SlidingWindow = mean;

						var sd = new Calibration.CalibrationData();
						sd.BField_XAxis = sdChannelZ_BField_XAxis.Get();
						sd.BField_YAxis = sdChannelZ_BField_YAxis.Get();
						sd.BField_ZAxis = sdChannelZ_BField_ZAxis.Get();
						sd.CoilCurrent_X = sdChannelZ_CoilCurrentX.Get();
						sd.CoilCurrent_Y = sdChannelZ_CoilCurrentY.Get();
						sd.CoilCurrent_Z = sdChannelZ_CoilCurrentZ.Get();

						Channel_Z_SlidingWindowSD = sd;

					}
					break;


			}


		}

		/// <summary>
		/// Updates the calibration statistics from a Calibration message, and the base handler then
		/// always runs.
		/// </summary>
		public override bool HandleMessage(IDeviceMessage message)
		{
			// The lookup uses the exact runtime type, so a type missing from DictTypeToEnumeration
			// skips UpdateBField.
			if (Messages.DictTypeToEnumeration.TryGetValue(message.GetType(), out var messageType) && messageType == Messages.MessageType.Calibration)
			{
				var msg = (Calibration)message;
				UpdateBField(msg);
			} 
			return base.HandleMessage(message);
		}
	}
}
