/*
 * Stack layout that carries bindable border settings: a separate radius for each of the four
 * corners, a border width and a border color. The class only stores these values. Nothing in it
 * draws with them, so setting them has no visible effect unless other rendering code reads them.
 */
using Xamarin.Forms;


namespace TelviVo.CustomControls
{
    public class BorderedStackLayout : StackLayout
    {
        /// <summary>
        /// Each corner radius is an int, and all four default to 0, which leaves every corner
        /// square until it is set.
        /// </summary>
        public static readonly BindableProperty TopLeftCornerRadiusProperty = BindableProperty.Create("TopLeftCornerRadius", typeof(int), typeof(BorderedStackLayout), 0);
        public static readonly BindableProperty TopRightCornerRadiusProperty = BindableProperty.Create("TopRightCornerRadius", typeof(int), typeof(BorderedStackLayout), 0);
        public static readonly BindableProperty BottomLeftCornerRadiusProperty = BindableProperty.Create("BottomLeftCornerRadius", typeof(int), typeof(BorderedStackLayout), 0);
        public static readonly BindableProperty BottomRightCornerRadiusProperty = BindableProperty.Create("BottomRightCornerRadius", typeof(int), typeof(BorderedStackLayout), 0);

        /// <summary>
        /// Defaults to a border one unit wide.
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create("BorderWidth", typeof(int), typeof(BorderedStackLayout), 1);
        /// <summary>
        /// Defaults to gray.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(BorderedStackLayout), Color.Gray);

        public int TopLeftCornerRadius
        {
            get => (int)GetValue(TopLeftCornerRadiusProperty);
            set => SetValue(TopLeftCornerRadiusProperty, value);
        }

        public int TopRightCornerRadius
        {
            get => (int)GetValue(TopRightCornerRadiusProperty);
            set => SetValue(TopRightCornerRadiusProperty, value);
        }

        public int BottomLeftCornerRadius
        {
            get => (int)GetValue(BottomLeftCornerRadiusProperty);
            set => SetValue(BottomLeftCornerRadiusProperty, value);
        }

        public int BottomRightCornerRadius
        {
            get => (int)GetValue(BottomRightCornerRadiusProperty);
            set => SetValue(BottomRightCornerRadiusProperty, value);
        }

        public int BorderWidth
        {
            get => (int)GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }
    }
}
