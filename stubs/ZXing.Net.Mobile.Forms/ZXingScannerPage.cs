// Stand-in for ZXing.Net.Mobile.Forms (camera scanner page, not served): no camera here; the code the
// page "reads" is the host's setting TELVIVO_SCAN_CODE, reported through OnScanResult once the page
// appears (nothing is reported while the setting is unset). ZXing.Result comes from the real ZXing.Net.
using System;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    /// <summary>
    /// The text over the camera view: the top line and the bottom line (no flash button here).
    /// </summary>
    public class ZXingDefaultOverlay : Grid
    {
        private readonly Label _topText = new Label();
        private readonly Label _bottomText = new Label();

        public ZXingDefaultOverlay()
        {
            Children.Add(_topText, 0, 0);
            Children.Add(_bottomText, 0, 1);
        }

        public bool ShowFlashButton { get; set; }

        public string TopText
        {
            get { return _topText.Text; }
            set { _topText.Text = value; }
        }

        public string BottomText
        {
            get { return _bottomText.Text; }
            set { _bottomText.Text = value; }
        }
    }

    public class ZXingScannerPage : ContentPage
    {
        public ZXingScannerPage(MobileBarcodeScanningOptions options = null, View customOverlay = null)
        {
            Content = customOverlay;
        }

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; }

        public bool IsAnalyzing { get; set; }

        /// <summary>
        /// Starts scanning; the code is reported on a later turn of the main loop, as a camera
        /// would report it, so handlers attached after the page was pushed still get it.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
            IsAnalyzing = true;
            var code = Environment.GetEnvironmentVariable("TELVIVO_SCAN_CODE");
            if (!string.IsNullOrEmpty(code))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (IsScanning && IsAnalyzing)
                    {
                        OnScanResult?.Invoke(new Result(code, null, null, BarcodeFormat.QR_CODE));
                    }
                });
            }
        }
    }
}
