/*
 * Implements the platform side of the icon tint effect. When attached to an image, it tints the
 * native ImageView with the colour from the element's IconTintColorEffectRouter. The tint is
 * applied on attach and again whenever the tint colour or the image source changes, because a new
 * source can replace the drawn image.
 */
using Android.Graphics;
using Android.Widget;
using System;
using System.ComponentModel;
using System.Linq;
using TelviVo.CustomControls;
using TelviVo.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName(IconTintColorEffectRouter.GroupName)]
[assembly: ExportEffect(typeof(TintImageRenderer), IconTintColorEffectRouter.Name)]
namespace TelviVo.Droid.Renderers
{
    public class TintImageRenderer : PlatformEffect
    {
        protected override void OnAttached()
        {
            ApplyTintColor();
        }

        public void ApplyTintColor()
        {
            try
            {
                // Only the first matching router effect on the element supplies the colour.
                var effect = (IconTintColorEffectRouter)Element.Effects.FirstOrDefault(e => e is IconTintColorEffectRouter);

                if (effect is null) return;
                // Controls other than ImageView are left untouched.
                if (!(Control is ImageView image)) return;

                // SrcIn keeps the image's alpha and replaces its colour, so a
                // transparent-background icon becomes a single solid-colour shape.
                PorterDuffColorFilter filter = new PorterDuffColorFilter(effect.TintColor.ToAndroid(), PorterDuff.Mode.SrcIn);
                image.SetColorFilter(filter);
            }
            catch (Exception)
            {
                // silent ignore exception
            }
        }


        protected override void OnElementPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(args);
            if (args.PropertyName.Equals(IconTintColorEffect.TintColorProperty.PropertyName) 
                || args.PropertyName.Equals(Image.SourceProperty.PropertyName))
            {
                ApplyTintColor();
            }
        }

        /// <summary>
        /// Nothing is undone here, so the colour filter stays on the ImageView after detaching.
        /// </summary>
        protected override void OnDetached()
        {
        }
    }
}
