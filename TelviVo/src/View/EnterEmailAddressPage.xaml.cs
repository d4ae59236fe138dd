/*
 * Publishes a message whenever the device orientation, read from a platform service on each size
 * allocation, changes to a new defined value.
 */
using TelviVo.CustomControls;
using TelviVo.DataAccess.Enums;
using TelviVo.DataAccess.Interfaces;
using Xamarin.Forms;

namespace TelviVo.View
{
    public partial class EnterEmailAddressPage : ContentPage
    {
        /// <summary>
        /// Last orientation published; it starts at the enum's default value.
        /// </summary>
        private DeviceOrientations _currentOrientation;
        public EnterEmailAddressPage()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            var newOrientation = DependencyService.Get<IDeviceOrientation>().GetOrientation();
            // Skips repeated size allocations that keep the same orientation, so subscribers get
            // one message per change.
            if (newOrientation == DeviceOrientations.Undefined || newOrientation == _currentOrientation)
            {
                return;
            }

            _currentOrientation = newOrientation;
            // Subscribers must listen on this page type with this exact key.
            MessagingCenter.Send(this, "EnterEmailAddressPage:DeviceOrientationChanged", _currentOrientation);
        }
    }
}
