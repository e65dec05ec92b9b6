using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Brirorex.Models;

namespace Brirorex.ViewModels
{
	public class ValidationViewModel : INotifyPropertyChanged
	{
		public event ValidationViewModel.ValidationDataObtained_eventhandler ValidationDataObtained;

		public ValidationViewModel(IoViewModel IoVm, CalibrationJigViewModel CalibrationJigVm)
		{
			IoVm.OnMessageReceived += delegate(object s, IDeviceMessage msg)
			{
				PositionQuaternion positionQuaternion = msg as PositionQuaternion;
				if (positionQuaternion != null)
				{
					if (CalibrationJigVm?.Jig?.IsConnected == true && CalibrationJigVm.Jig.Position != null)
					{
						this.ValidationDataObtained?.Invoke(this, new ValidationData(CalibrationJigVm.Jig.Position, positionQuaternion));
					}
				}
			};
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

		public delegate void ValidationDataObtained_eventhandler(object sender, ValidationData data);
	}
}
