// Stand-in for 005's custom renderers, on the text screen: IconLabel and IconButton show their icon (by name, as the
// glyph means nothing in text), the signature pad takes strokes as typed points, HiddenDatePicker and HiddenTimePicker
// show their dialog while IsDisplayed is true, a map shows its pins (a tap on one is a tap on its marker).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using SignaturePad.Forms;
using TelviVo.CustomControls;
using Xamarin.Forms;

namespace TelviVo.AndroidHost
{
    static class Renderers
    {
        static bool _registered;

        public static void Register()
        {
            if (_registered)
                return;
            _registered = true;
            var names = typeof(MaterialIcons).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.FieldType == typeof(MaterialIcons)).ToDictionary(f => f.GetValue(null), f => f.Name);
            var text = TextScreen.TextOf;
            TextScreen.TextOf = e =>
            {
                var icon = (e as IconLabel)?.GetValue(IconLabel.IconProperty) ?? (e as IconButton)?.GetValue(IconButton.IconProperty);
                return icon != null && names.TryGetValue(icon, out var name) ? name : text(e);
            };

            // The signature pad: typing "x,y x,y ..." draws a stroke through those points; a tap is its clear link.
            TextScreen.Renderers[typeof(SignaturePadView)] = (screen, e) =>
            {
                var pad = (SignaturePadView)e;
                screen.Add(pad, pad.CaptionText, pad.Strokes.Count() + " strokes", () => pad.Strokes = null,
                    s => pad.Strokes = pad.Strokes.Append(s.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(ToPoint)));
                return true;
            };

            // The picked value is written, then the dialog's dismissal sets IsDisplayed back to false.
            TextScreen.Renderers[typeof(HiddenDatePicker)] = (screen, e) =>
            {
                var picker = (HiddenDatePicker)e;
                if (picker.IsDisplayed)
                    screen.Add(picker, "pick a date", picker.Date.ToString("yyyy-MM-dd"), null, s =>
                    {
                        picker.SelectedDate = DateTime.Parse(s);
                        picker.IsDisplayed = false;
                    });
                return true;
            };
            TextScreen.Renderers[typeof(HiddenTimePicker)] = (screen, e) =>
            {
                var picker = (HiddenTimePicker)e;
                if (picker.IsDisplayed)
                    screen.Add(picker, "pick a time", picker.Time.ToString(@"hh\:mm"), null, s =>
                    {
                        picker.SelectedTime = DateTime.Today.Add(TimeSpan.Parse(s));
                        picker.IsDisplayed = false;
                    });
                return true;
            };
            TextScreen.Renderers[typeof(Xamarin.Forms.Maps.Map)] = (screen, e) =>
            {
                foreach (var pin in ((Xamarin.Forms.Maps.Map)e).Pins)
                    screen.Add(pin, pin.Label, null, pin.SendMarkerClick);
                return true;
            };
        }

        static Point ToPoint(string xy)
        {
            var p = xy.Split(',');
            return new Point(double.Parse(p[0], CultureInfo.InvariantCulture), double.Parse(p[1], CultureInfo.InvariantCulture));
        }
    }
}
