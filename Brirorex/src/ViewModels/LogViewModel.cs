using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Brirorex.Helpers;
using Brirorex.IO;
using Brirorex.Models;
using Brirorex.Models.DeviceData;
using Evvolia;
using Microsoft.Win32;

namespace Brirorex.ViewModels
{
	public class LogViewModel : INotifyPropertyChanged
	{
		private bool _logEnabled_PositionQuaternion = true;

		private bool _logEnabled_PositionXYZMat;

		private bool _logEnabled_PositionXYZRPY;

		private bool _logEnabled_CurrentAndFrequency;

		private bool _logEnabled_UnknownMessages;

		private bool _logEnabled_UnknownDevices;

		private bool _logEnabled_CalibrationUnpaired;

		private bool _logEnabled_CalibrationData = true;

		private bool _logEnabled_ValidationData;

		private string _fullLogFilePath;

		private int _logCount;

		private CsvDetailLevel _logLevel = CsvDetailLevel.Full;

		private CsvLogger logger;

		public LogViewModel(IoViewModel IoVm, DevicesViewModel DevicesVm, CalibrationViewModel CalibrationVm, ValidationViewModel ValidationVm)
		{
			IoVm.OnMessageReceived += delegate(object s, IDeviceMessage msg)
			{
				bool shouldLog = false;
				Device3D_base device = DevicesVm.FindDeviceFromId(msg.From.Uid);
				if (device != null)
				{
					shouldLog = device.IncludeInLog;
				}
				else if (this.LogEnabled_UnknownDevices)
				{
					shouldLog = true;
				}
				if (shouldLog)
				{
					this.log(msg);
				}
			};
			CalibrationVm.CalibrationDataObtained += delegate(object s, CalibrationData data)
			{
				bool shouldLog = false;
				Device3D_base device = DevicesVm.FindDeviceFromId(data.CalibrationMessage.From.Uid);
				if (device != null)
				{
					shouldLog = device.IncludeInLog;
				}
				else if (this.LogEnabled_UnknownDevices)
				{
					shouldLog = true;
				}
				if (shouldLog)
				{
					this.log(data);
				}
			};
			ValidationVm.ValidationDataObtained += delegate(object s, ValidationData data)
			{
				bool shouldLog = false;
				Device3D_base device = DevicesVm.FindDeviceFromId(data.PositionMessage.From.Uid);
				if (device != null)
				{
					shouldLog = device.IncludeInLog;
				}
				else if (this.LogEnabled_UnknownDevices)
				{
					shouldLog = true;
				}
				if (shouldLog)
				{
					this.log(data);
				}
			};
			this.StartLogCommand = new RelayCommand(this.startLog, () => this.logger == null);
			this.StopLogCommand = new RelayCommand(this.stopLog, () => this.logger != null);
			this.OpenLogFolderCommand = new RelayCommand(this.openLogFolder, () => !string.IsNullOrEmpty(this.LogFileFolder));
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

		private void startLog()
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog
			{
				FileName = DateTime.Now.ToString("yyyyMMdd_HHmmss"),
				DefaultExt = ".csv",
				Filter = "Csv File|*.csv|Text file|*.txt|All Files|*.*"
			};
			if (saveFileDialog.ShowDialog() == true)
			{
				bool overWriteIfFileExists = true;
				if (File.Exists(saveFileDialog.FileName))
				{
					try
					{
						File.Delete(saveFileDialog.FileName);
					}
					catch (Exception)
					{
						System.Windows.MessageBox.Show("Error: Could not overwrite the file", "Error overwriting", MessageBoxButton.OK, MessageBoxImage.Hand);
						overWriteIfFileExists = false;
					}
				}
				if (overWriteIfFileExists)
				{
					this.FullLogFilePath = saveFileDialog.FileName;
					this.logger = new CsvLogger(this.FullLogFilePath, ";");
					this.logger.DetailLevel = this.LogLevel;
					this.LogCount = 0;
				}
			}
		}

		private void stopLog()
		{
			this.logger?.Close();
			this.logger = null;
		}

		private void openLogFolder()
		{
			Process.Start(LogFileFolder);
		}

		private void log(CalibrationData calibrationData)
		{
			if (this.logger != null && this.LogEnabled_CalibrationData)
			{
				this.logger.Log(calibrationData);
				this.LogCount++;
			}
		}

		private void log(ValidationData validationData)
		{
			if (this.logger != null && this.LogEnabled_ValidationData)
			{
				this.logger.Log(validationData);
				this.LogCount++;
			}
		}

		private void log(IDeviceMessage message)
		{
			if (this.logger == null)
			{
				return;
			}
			Messages.MessageType messageType;
			if (Messages.DictTypeToEnumeration.TryGetValue(message.GetType(), out messageType))
			{
				switch (messageType)
				{
				case Messages.MessageType.PositionQuaternion:
					if (this.LogEnabled_PositionQuaternion)
					{
						this.logger.Log(message);
						this.LogCount++;
					}
					return;
				case Messages.MessageType.CurrentAndFrequency:
					if (this.LogEnabled_CurrentAndFrequency)
					{
						this.logger.Log(message);
						this.LogCount++;
					}
					return;
				case Messages.MessageType.Calibration:
					if (this.LogEnabled_CalibrationUnpaired)
					{
						this.logger.Log(message);
						this.LogCount++;
					}
					return;
				case Messages.MessageType.PositionXYZRPY:
					if (this.LogEnabled_PositionXYZRPY)
					{
						this.logger.Log(message);
						this.LogCount++;
					}
					return;
				}
				if (this.LogEnabled_UnknownMessages)
				{
					this.logger.Log(message);
					this.LogCount++;
				}
			}
		}

		public bool LogEnabled_PositionQuaternion
		{
			get => this._logEnabled_PositionQuaternion;
			set
			{
				if (this._logEnabled_PositionQuaternion == value)
				{
					return;
				}
				this._logEnabled_PositionQuaternion = value;
				this.RaisePropertyChanged(PropertyChangedEventArgsCache.LogEnabled_PositionQuaternion);
			}
		}

		public bool LogEnabled_PositionXYZMat
		{
			get => this._logEnabled_PositionXYZMat;
			set
			{
				if (this._logEnabled_PositionXYZMat == value)
				{
					return;
				}
				this._logEnabled_PositionXYZMat = value;
				this.RaisePropertyChanged(PropertyChangedEventArgsCache.LogEnabled_PositionXYZMat);
			}
		}

		public bool LogEnabled_PositionXYZRPY
		{
			get => this._logEnabled_PositionXYZRPY;
			set
			{
				if (this._logEnabled_PositionXYZRPY == value)
				{
					return;
				}
				this._logEnabled_PositionXYZRPY = value;
				this.RaisePropertyChanged(PropertyChangedEventArgsCache.LogEnabled_PositionXYZRPY);
			}
		}

		public bool LogEnabled_CurrentAndFrequency
		{
			get => this._logEnabled_CurrentAndFrequency;
			set
			{
				if (this._logEnabled_CurrentAndFrequency == value)
				{
					return;
				}
				this._logEnabled_CurrentAndFrequency = value;
				this.RaisePropertyChanged(PropertyChangedEventArgsCache.LogEnabled_CurrentAndFrequency);
			}
		}

		public bool LogEnabled_UnknownMessages
		{
			get => this._logEnabled_UnknownMessages;
			set
			{
				if (this._logEnabled_UnknownMessages == value)
				{
					return;
				}
				this._logEnabled_UnknownMessages = value;
				this.RaisePropertyChanged(PropertyChangedEventArgsCache.LogEnabled_UnknownMessages);
			}
		}

		public bool LogEnabled_UnknownDevices
		{
			get => this._logEnabled_UnknownDevices;
			set
			{
				if (this._logEnabled_UnknownDevices == value)
				{
					return;
				}
				this._logEnabled_UnknownDevices = value;
				this.RaisePropertyChanged(PropertyChangedEventArgsCache.LogEnabled_UnknownDevices);
			}
		}

		public bool LogEnabled_CalibrationUnpaired
		{
			get => this._logEnabled_CalibrationUnpaired;
			set
			{
				if (this._logEnabled_CalibrationUnpaired == value)
				{
					return;
				}
				this._logEnabled_CalibrationUnpaired = value;
				this.RaisePropertyChanged(PropertyChangedEventArgsCache.LogEnabled_CalibrationUnpaired);
			}
		}

		public bool LogEnabled_CalibrationData
		{
			get => this._logEnabled_CalibrationData;
			set
			{
				if (this._logEnabled_CalibrationData == value)
				{
					return;
				}
				this._logEnabled_CalibrationData = value;
				this.RaisePropertyChanged(PropertyChangedEventArgsCache.LogEnabled_CalibrationData);
			}
		}

		public bool LogEnabled_ValidationData
		{
			get => this._logEnabled_ValidationData;
			set
			{
				if (this._logEnabled_ValidationData == value)
				{
					return;
				}
				this._logEnabled_ValidationData = value;
				this.RaisePropertyChanged(PropertyChangedEventArgsCache.LogEnabled_ValidationData);
			}
		}

		public CsvDetailLevel LogLevel
		{
			get => this._logLevel;
			set
			{
				if (this._logLevel == value)
				{
					return;
				}
				this._logLevel = value;
				this.RaisePropertyChanged(PropertyChangedEventArgsCache.LogLevel);
			}
		}

		public string FullLogFilePath
		{
			get => this._fullLogFilePath;
			set
			{
				if (string.Equals(this._fullLogFilePath, value, StringComparison.Ordinal))
				{
					return;
				}
				this._fullLogFilePath = value;
				this.RaisePropertyChanged(PropertyChangedEventArgsCache.LogFileName);
				this.RaisePropertyChanged(PropertyChangedEventArgsCache.LogFileFolder);
				this.RaisePropertyChanged(PropertyChangedEventArgsCache.FullLogFilePath);
			}
		}

		public string LogFileName => Path.GetFileName(FullLogFilePath);

		public string LogFileFolder => Path.GetDirectoryName(FullLogFilePath);

		public int LogCount
		{
			get => this._logCount;
			set
			{
				if (this._logCount == value)
				{
					return;
				}
				this._logCount = value;
				this.RaisePropertyChanged(PropertyChangedEventArgsCache.LogCount);
			}
		}

		public ICommand StartLogCommand { get; }

		public ICommand StopLogCommand { get; }

		public ICommand OpenLogFolderCommand { get; }
	}
}
