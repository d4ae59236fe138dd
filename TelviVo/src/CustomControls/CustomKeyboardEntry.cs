/*
 * Adds nothing to Entry; its separate type is the only thing that tells it apart.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TelviVo.CustomControls
{
    public class CustomKeyboardEntry : Entry
    {
        public CustomKeyboardEntry()
        {
        }
    }
}
