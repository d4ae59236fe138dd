/*
 * Stack layout with a bindable MyRotation property that copies each value it receives into the
 * view's built-in Rotation, so rotation can be driven through data binding instead of being set
 * directly.
 */
using Xamarin.Forms;


namespace TelviVo.CustomControls
{
    public class BindableStackLayout : StackLayout
    {
        /// <summary>
        /// Defaults to 0.0 and binds one way, so values flow from the source into the layout;
        /// OnRotationChanged runs after each change.
        /// </summary>
        public static BindableProperty MyRotationProperty =
            BindableProperty.Create("MyRotation", 
                typeof(double), typeof(BindableStackLayout), 0.0, BindingMode.OneWay,
                null, OnRotationChanged);

        public double MyRotation
        {
            get { return (double)GetValue(MyRotationProperty); }
            set { SetValue(MyRotationProperty, value); }
        }

        /// <summary>
        /// A null new value is ignored; any other value is cast to double, so a binding that
        /// supplies a non-double value makes the cast throw here.
        /// </summary>
        static void OnRotationChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue == null)
                return;

            if (oldValue != newValue)
                //if the user has triggered Rotation, 
                //    manually set the bindable property so it gets triggered on the other direction
            {
                var view = (BindableStackLayout)bindable;
                view.Rotation = (double)newValue;
                // Writes the same value back into MyRotation after Rotation has been updated, so
                // the two stay equal.
                view.MyRotation = (double)newValue;
            }
        }
    }
}
