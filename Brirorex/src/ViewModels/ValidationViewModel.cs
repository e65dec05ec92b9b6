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
					CalibrationJigViewModel calibrationJigVm = CalibrationJigVm;
					bool? flag;
					if (calibrationJigVm == null)
					{
						flag = null;
					}
					else
					{
						CalibrationJig jig = calibrationJigVm.Jig;
						flag = ((jig != null) ? new bool?(jig.IsConnected) : null);
					}
					bool? flag2 = flag;
					bool flag3 = true;
					if ((flag2.GetValueOrDefault() == flag3 & flag2 != null) && CalibrationJigVm.Jig.Position != null)
					{
						ValidationViewModel.ValidationDataObtained_eventhandler validationDataObtained = this.ValidationDataObtained;
						if (validationDataObtained == null)
						{
							return;
						}
						validationDataObtained(this, new ValidationData(CalibrationJigVm.Jig.Position, positionQuaternion));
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
