using Xamarin.Forms;

namespace TelviVo.CustomControls
{
    /// <summary>
    /// This extended button customizes some of the native button behaviors to get around differences in how Android and iOS handle button sizing
    /// 1. Padding adds inner spacing to a button, you can set the Padding left, right, top, or bottom individually or altogether using any of the padding sizing rules
    /// </summary>
    /// <example>
    /// <local:EnhancedButton
    ///     Text="Yes"
    ///     BackgroundColor="{StaticResource SecondaryDrkColor}"
    ///     TextColor="White"
    ///     Clicked="SubmitButton_Clicked"
    ///     WidthRequest="140"
    ///     Padding="16,10">
    /// </example>
    public class EnhancedButton : Button
    {
        /// <summary>
        /// Defaults to zero thickness on every side. This class only stores the value; nothing here
        /// applies it to the button's layout.
        /// </summary>
        public static readonly BindableProperty PaddingProperty =
            BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(EnhancedButton), default(Thickness));

        public Thickness Padding
        {
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }
    }
}
