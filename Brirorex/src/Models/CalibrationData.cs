using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using Brirorex.IO;
using Evvolia;

namespace Brirorex.Models
{
	public class CalibrationData : ICsvLogAble, INotifyPropertyChanged
	{
		private CalibrationJigSample _jigData;

		private Calibration _calibrationMessage;

		public CalibrationData(CalibrationJigSample JigData, Calibration CalibrationMessage)
		{
			this.JigData = JigData;
			this.CalibrationMessage = CalibrationMessage;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[GeneratedCode("PropertyChanged.Fody", "3.2.6.0")]
		[DebuggerNonUserCode]
		protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
		{
			PropertyChangedEventHandler propertyChanged = PropertyChanged;
			if (propertyChanged == null)
			{
				return;
			}
			propertyChanged(this, eventArgs);
		}

		public IEnumerable<string> ToCsv(CultureInfo FormatCulture, CsvDetailLevel Level)
		{
			List<string> list = new List<string>();
			list.Add("Calibration");
			list.AddRange(this.JigData.ToCsv(FormatCulture, CsvDetailLevel.Full));
			list.AddRange(this.CalibrationMessage.ToCsv(FormatCulture, CsvDetailLevel.Full));
			return list;
		}

		public CalibrationJigSample JigData
		{
			get => this._jigData;
			set
			{
				if (object.Equals(this._jigData, value))
				{
					return;
				}
				this._jigData = value;
				this.RaisePropertyChanged(PropertyChangedEventArgsCache.JigData);
			}
		}

		public Calibration CalibrationMessage
		{
			get => this._calibrationMessage;
			set
			{
				if (object.Equals(this._calibrationMessage, value))
				{
					return;
				}
				this._calibrationMessage = value;
				this.RaisePropertyChanged(PropertyChangedEventArgsCache.CalibrationMessage);
			}
		}
	}
}
