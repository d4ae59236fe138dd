/*
 * Label subclass with only an empty constructor, so it behaves exactly like Label.
 */
using Xamarin.Forms;

namespace TelviVo.CustomControls

{
    public class UnderlineLabel : Label
    {
        public UnderlineLabel()
        {
        }
    }
}
