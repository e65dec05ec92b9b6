using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Brirorex.Helpers;
using Brirorex.Models;
using Brirorex.ViewModels;
using Evvolia;

namespace Brirorex.ViewModels
{
	public class MainViewModel : INotifyPropertyChanged
	{
		private DevicesViewModel _devicesVm;

		private IoViewModel _ioVm;

		private LogViewModel _logVm;

		private CalibrationViewModel _calibrationVm;

		private ValidationViewModel _validationVm;

		private CalibrationJigViewModel _calibrationJigVm;

		private GrblViewModel _grblVm;

		private bool _adminMode;

		public MainViewModel()
		{
			string[] commandLineArgs = Environment.GetCommandLineArgs();
			for (int i = 0; i < commandLineArgs.Length; i++)
			{
				if (commandLineArgs[i].ToLower() == "-admin")
				{
					this.AdminMode = true;
				}
			}
			this.DevicesVm = new DevicesViewModel();
			this.IoVm = new IoViewModel();
			this.CalibrationJigVm = new CalibrationJigViewModel();
			this.CalibrationVm = new CalibrationViewModel(this.IoVm, this.CalibrationJigVm);
			this.ValidationVm = new ValidationViewModel(this.IoVm, this.CalibrationJigVm);
			this.GrblVm = new GrblViewModel();
			this.LogVm = new LogViewModel(this.IoVm, this.DevicesVm, this.CalibrationVm, this.ValidationVm);
			this.IoVm.OnMessageReceived += delegate(object s, IDeviceMessage msg)
			{
				this.messageRecieved_eventHandler(s, msg);
			};
			this.SetSmallSourceCommand = new RelayCommand(delegate()
			{
				Messages.SetMatrixScaler(Messages.MatrixScale.x10);
			}, () => true);
			this.SetLargeSourceCommand = new RelayCommand(delegate()
			{
				Messages.SetMatrixScaler(Messages.MatrixScale.x1);
			}, () => true);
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

		public void Close()
		{
			this.IoVm.Close();
		}

		private void messageRecieved_eventHandler(object sender, IDeviceMessage message)
		{
			this.DevicesVm.HandleMessage(message);
		}

		public DevicesViewModel DevicesVm
		{
			get => this._devicesVm;
			set
			{
				if (object.Equals(this._devicesVm, value))
				{
					return;
				}
				this._devicesVm = value;
				this.RaisePropertyChanged(PropertyChangedEventArgsCache.DevicesVm);
			}
		}

		public IoViewModel IoVm
		{
			get => this._ioVm;
			set
			{
				if (object.Equals(this._ioVm, value))
				{
					return;
				}
				this._ioVm = value;
				this.RaisePropertyChanged(PropertyChangedEventArgsCache.IoVm);
			}
		}

		public LogViewModel LogVm
		{
			get => this._logVm;
			set
			{
				if (object.Equals(this._logVm, value))
				{
					return;
				}
				this._logVm = value;
				this.RaisePropertyChanged(PropertyChangedEventArgsCache.LogVm);
			}
		}

		public CalibrationViewModel CalibrationVm
		{
			get => this._calibrationVm;
			set
			{
				if (object.Equals(this._calibrationVm, value))
				{
					return;
				}
				this._calibrationVm = value;
				this.RaisePropertyChanged(PropertyChangedEventArgsCache.CalibrationVm);
			}
		}

		public ValidationViewModel ValidationVm
		{
			get => this._validationVm;
			set
			{
				if (object.Equals(this._validationVm, value))
				{
					return;
				}
				this._validationVm = value;
				this.RaisePropertyChanged(PropertyChangedEventArgsCache.ValidationVm);
			}
		}

		public CalibrationJigViewModel CalibrationJigVm
		{
			get => this._calibrationJigVm;
			set
			{
				if (object.Equals(this._calibrationJigVm, value))
				{
					return;
				}
				this._calibrationJigVm = value;
				this.RaisePropertyChanged(PropertyChangedEventArgsCache.CalibrationJigVm);
			}
		}

		public GrblViewModel GrblVm
		{
			get => this._grblVm;
			set
			{
				if (object.Equals(this._grblVm, value))
				{
					return;
				}
				this._grblVm = value;
				this.RaisePropertyChanged(PropertyChangedEventArgsCache.GrblVm);
			}
		}

		public string Title => "EvvoLia [" + this.VersionString + "]";

		public string VersionString => Assembly.GetExecutingAssembly().GetName().Version.ToString();

		public bool AdminMode
		{
			get => this._adminMode;
			protected set
			{
				if (this._adminMode == value)
				{
					return;
				}
				this._adminMode = value;
				this.RaisePropertyChanged(PropertyChangedEventArgsCache.AdminMode);
			}
		}

		public ICommand SetSmallSourceCommand { get; }

		public ICommand SetLargeSourceCommand { get; }

		public ICommand TestCommand { get; }
	}
}
