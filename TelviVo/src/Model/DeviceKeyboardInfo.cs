/*
 * Holds the keyboard's Size together with an animation duration and an Easing.
 */
using Xamarin.Forms;

namespace TelviVo.Model
{
	public class DeviceKeyboardInfo
	{
		public Size Size { get; set; }
		public uint AnimationDuration { get; set; }
		public Easing Easing { get; set; }
	}
}
