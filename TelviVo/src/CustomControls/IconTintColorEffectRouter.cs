/*
 * Routing effect that carries a tint color; the platform effect is found by GroupName, a dot, then
 * Name.
 */
using Xamarin.Forms;

namespace TelviVo.CustomControls
{
	public class IconTintColorEffectRouter : RoutingEffect
	{
		public Color TintColor { get; set; }
		public const string GroupName = "MyCompany";
		public const string Name = "IconTintColorEffectRouter";

		public IconTintColorEffectRouter(Color color)
			: base(GroupName + "." + Name)
		{
			TintColor = color;
		}
	}
}
