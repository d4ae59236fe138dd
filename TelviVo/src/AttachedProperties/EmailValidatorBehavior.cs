using TelviVo.Services;
using Xamarin.Forms;

namespace TelviVo.AttachedProperties
{
    /// <summary>
    /// Shows an entry's text in red while it is not a valid e-mail address.
    /// </summary>
    public class EmailValidatorBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            ((Entry)sender).TextColor = EmailService.EmailAddressIsValid(e.NewTextValue) ? Color.Default : Color.Red;
        }
    }
}
