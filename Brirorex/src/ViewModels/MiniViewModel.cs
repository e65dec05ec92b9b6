/*
 * Wraps one IoViewModel, which the constructor creates, in a settable property.
 */
namespace Brirorex.ViewModels
{
	public class MiniViewModel
	{
		public IoViewModel IoVm { get; set; }

		public MiniViewModel()
		{
			this.IoVm = new IoViewModel();
		}
	}
}
