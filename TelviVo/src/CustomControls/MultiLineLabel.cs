/*
 * Extends Label with one added bindable integer, LineCount, which defaults to 1 and binds one-way
 * from source to label.
 */
using Xamarin.Forms;

namespace TelviVo.CustomControls
{
    public class MultiLineLabel : Label
    {
        //define property
        public static readonly BindableProperty LineCountProperty =
            BindableProperty.Create(
                propertyName: nameof(LineCount),
                returnType: typeof(int),
                declaringType: typeof(MultiLineLabel),
                defaultValue: 1,
                defaultBindingMode: BindingMode.OneWay);

        //define wrapper
        public int LineCount
        {
            get { return (int)GetValue(LineCountProperty); }
            set { SetValue(LineCountProperty, value); }
        }
    }
}
