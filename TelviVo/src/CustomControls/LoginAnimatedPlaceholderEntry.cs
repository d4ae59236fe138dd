/*
 * Entry subclass with only an empty constructor, so it behaves exactly like Entry.
 */
using Xamarin.Forms;

namespace TelviVo.CustomControls
{
    public class LoginAnimatedPlaceholderEntry : Entry
    {
        public LoginAnimatedPlaceholderEntry()
        {
        }
    }
}
