// Stand-in for SignaturePad.Forms (not served): the pad keeps the strokes drawn on it (the host's
// renderer stand-in sets Strokes) and writes them to a real PNG image stream (BigGustave); the pad
// itself is not drawn here (renderer).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BigGustave;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public enum SignatureImageFormat
    {
        Png
    }

    public class SignaturePadView : View
    {
        public static readonly BindableProperty CaptionTextProperty = Create(nameof(CaptionText), typeof(string), null);
        public static readonly BindableProperty CaptionTextColorProperty = Create(nameof(CaptionTextColor), typeof(Color), Color.Default);
        public static readonly BindableProperty ClearTextProperty = Create(nameof(ClearText), typeof(string), null);
        public static readonly BindableProperty ClearTextColorProperty = Create(nameof(ClearTextColor), typeof(Color), Color.Default);
        public static readonly BindableProperty SignatureLineColorProperty = Create(nameof(SignatureLineColor), typeof(Color), Color.Default);
        public static readonly BindableProperty StrokeColorProperty = Create(nameof(StrokeColor), typeof(Color), Color.Black);
        public static readonly BindableProperty StrokeWidthProperty = Create(nameof(StrokeWidth), typeof(float), 2f);

        private List<Point[]> _strokes = new List<Point[]>();

        private static BindableProperty Create(string name, Type type, object defaultValue)
        {
            return BindableProperty.Create(name, type, typeof(SignaturePadView), defaultValue);
        }

        public string CaptionText { get => (string)GetValue(CaptionTextProperty); set => SetValue(CaptionTextProperty, value); }
        public Color CaptionTextColor { get => (Color)GetValue(CaptionTextColorProperty); set => SetValue(CaptionTextColorProperty, value); }
        public string ClearText { get => (string)GetValue(ClearTextProperty); set => SetValue(ClearTextProperty, value); }
        public Color ClearTextColor { get => (Color)GetValue(ClearTextColorProperty); set => SetValue(ClearTextColorProperty, value); }
        public Color SignatureLineColor { get => (Color)GetValue(SignatureLineColorProperty); set => SetValue(SignatureLineColorProperty, value); }
        public Color StrokeColor { get => (Color)GetValue(StrokeColorProperty); set => SetValue(StrokeColorProperty, value); }
        public float StrokeWidth { get => (float)GetValue(StrokeWidthProperty); set => SetValue(StrokeWidthProperty, value); }

        /// <summary>
        /// The strokes drawn so far, each the points the finger passed through.
        /// </summary>
        public IEnumerable<IEnumerable<Point>> Strokes
        {
            get { return _strokes; }
            set { _strokes = (value ?? Enumerable.Empty<IEnumerable<Point>>()).Select(s => s.ToArray()).Where(s => s.Length > 0).ToList(); }
        }

        public bool IsBlank => _strokes.Count == 0;

        /// <summary>
        /// The strokes in StrokeColor over BackgroundColor (Color.Default gives a transparent background).
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, bool shouldCrop, bool keepAspectRatio)
        {
            return GetImageStreamAsync(format, StrokeColor, BackgroundColor, shouldCrop, keepAspectRatio);
        }

        /// <summary>
        /// Null when the pad is blank. Cropped, the image holds the strokes' bounds plus a stroke
        /// width around them; uncropped, it starts at the pad's top left and covers the pad (or the
        /// strokes, if they reach further). No target size is given, so the aspect ratio is always kept.
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, Color strokeColor, Color fillColor, bool shouldCrop, bool keepAspectRatio)
        {
            if (IsBlank)
            {
                return Task.FromResult<Stream>(null);
            }

            var points = _strokes.SelectMany(s => s).ToList();
            double radius = Math.Max(StrokeWidth / 2d, 0.5d);
            double left = shouldCrop ? points.Min(p => p.X) - StrokeWidth : 0d;
            double top = shouldCrop ? points.Min(p => p.Y) - StrokeWidth : 0d;
            int width = (int)Math.Ceiling(Math.Max(shouldCrop ? 0d : Width, points.Max(p => p.X) + StrokeWidth) - left);
            int height = (int)Math.Ceiling(Math.Max(shouldCrop ? 0d : Height, points.Max(p => p.Y) + StrokeWidth) - top);

            var png = PngBuilder.Create(width, height, true);
            var fill = ToPixel(fillColor);
            var ink = ToPixel(strokeColor);
            var inked = new bool[width, height];
            foreach (var stroke in _strokes)
            {
                // Each segment is stamped with round dots of the stroke width every half pixel; a
                // one-point stroke leaves one dot.
                for (int i = 0; i < stroke.Length; i++)
                {
                    var from = stroke[Math.Max(i - 1, 0)];
                    var to = stroke[i];
                    int steps = Math.Max(1, (int)Math.Ceiling(from.Distance(to) * 2d));
                    for (int step = 0; step <= steps; step++)
                    {
                        double cx = from.X + (to.X - from.X) * step / steps - left;
                        double cy = from.Y + (to.Y - from.Y) * step / steps - top;
                        for (int x = Math.Max(0, (int)(cx - radius)); x <= Math.Min(width - 1, (int)(cx + radius)); x++)
                        {
                            for (int y = Math.Max(0, (int)(cy - radius)); y <= Math.Min(height - 1, (int)(cy + radius)); y++)
                            {
                                inked[x, y] |= (x + 0.5d - cx) * (x + 0.5d - cx) + (y + 0.5d - cy) * (y + 0.5d - cy) <= radius * radius;
                            }
                        }
                    }
                }
            }

            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    png.SetPixel(inked[x, y] ? ink : fill, x, y);
                }
            }

            var stream = new MemoryStream();
            png.Save(stream);
            stream.Position = 0;
            return Task.FromResult<Stream>(stream);
        }

        private static Pixel ToPixel(Color color)
        {
            return new Pixel(ToByte(color.R), ToByte(color.G), ToByte(color.B), ToByte(color.A), false);
        }

        private static byte ToByte(double value)
        {
            return (byte)Math.Round(Math.Min(Math.Max(value, 0d), 1d) * 255d);
        }
    }
}
