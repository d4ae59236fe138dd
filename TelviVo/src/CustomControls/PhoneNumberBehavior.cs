using System.Linq;
using Xamarin.Forms;

namespace TelviVo.CustomControls
{
    /// <summary>
    /// Formats the typed digits of a phone answer as (xxx) xxx-xxxx, the form the survey pages ask
    /// for, and keeps at most ten digits.
    /// </summary>
    public class PhoneNumberBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(entry);
        }

        private static void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var digits = new string((e.NewTextValue ?? string.Empty).Where(char.IsDigit).Take(10).ToArray());
            var text = digits.Length <= 3 ? digits
                : digits.Length <= 6 ? $"({digits.Substring(0, 3)}) {digits.Substring(3)}"
                : $"({digits.Substring(0, 3)}) {digits.Substring(3, 3)}-{digits.Substring(6)}";

            // Setting the text raises TextChanged again, which then finds nothing to change.
            if (text != e.NewTextValue)
            {
                ((Entry)sender).Text = text;
            }
        }
    }
}
