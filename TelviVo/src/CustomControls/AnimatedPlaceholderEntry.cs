/*
 * A Xamarin.Forms Entry subclass whose constructor adds no behaviour of its own.
 */
using Xamarin.Forms;

namespace TelviVo.CustomControls
{
	public class AnimatedPlaceholderEntry : Entry
	{
		public AnimatedPlaceholderEntry()
		{
		}
	}
}
