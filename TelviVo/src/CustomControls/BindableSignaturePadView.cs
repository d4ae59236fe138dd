/*
 * Extends the signature pad so other code can reach the most recently constructed pad through the
 * static SignaturePad field, and adds a shorter internal overload for exporting the drawn
 * signature as an image stream.
 */
using SignaturePad.Forms;
using TelviVo.Services;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TelviVo.CustomControls
{
    public class BindableSignaturePadView : SignaturePadView
    {
        public static BindableSignaturePadView SignaturePad;

        public BindableSignaturePadView()
        {
            SignaturePad = this;
        }

        /// <summary>
        /// Passes the format and both colors on to the base overload, with true for both of its
        /// flags; v is not used.
        /// </summary>
        internal Task<Stream> GetImageStreamAsync(SignatureImageFormat png, Color black, Color white, double v)
        {
            return GetImageStreamAsync(png, black, white, true, true);
        }
    }
}
