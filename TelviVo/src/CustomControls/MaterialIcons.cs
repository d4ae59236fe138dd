/*
 * Gives each icon glyph the app uses a typed, named static instance that turns into its glyph
 * string wherever a string is expected. Because the constructor is private, the static fields are
 * the only instances, so one icon is always the same object. The TypeConverter attribute makes
 * XAML pass text written for a property of this type to MaterialIconsConverter.
 * MaterialIconsExtension reuses that converter for the markup syntax, so both routes give the same
 * field.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.CustomControls
{
    /// <summary>
    /// The Material Icons glyphs the app shows, one field per icon name used in XAML and code.
    /// The value is the glyph's character in the MaterialIcons-Regular font.
    /// </summary>
    [TypeConverter(typeof(MaterialIconsConverter))]
    public sealed class MaterialIcons
    {
        /// <summary>
        /// Each field is readonly, so an icon's glyph cannot be swapped at run time, and a new icon
        /// needs a new field here.
        /// </summary>
        public static readonly MaterialIcons ic_access_time = new MaterialIcons("\ue192");
        public static readonly MaterialIcons ic_add_circle = new MaterialIcons("\ue147");
        public static readonly MaterialIcons ic_assignment = new MaterialIcons("\ue85d");
        public static readonly MaterialIcons ic_check = new MaterialIcons("\ue5ca");
        public static readonly MaterialIcons ic_check_box = new MaterialIcons("\ue834");
        public static readonly MaterialIcons ic_check_box_outline_blank = new MaterialIcons("\ue835");
        public static readonly MaterialIcons ic_check_circle = new MaterialIcons("\ue86c");
        public static readonly MaterialIcons ic_close = new MaterialIcons("\ue5cd");
        public static readonly MaterialIcons ic_content_paste = new MaterialIcons("\ue14f");
        public static readonly MaterialIcons ic_date_range = new MaterialIcons("\ue916");
        public static readonly MaterialIcons ic_delete = new MaterialIcons("\ue872");
        public static readonly MaterialIcons ic_edit = new MaterialIcons("\ue3c9");
        public static readonly MaterialIcons ic_error_outline = new MaterialIcons("\ue001");
        public static readonly MaterialIcons ic_exit_to_app = new MaterialIcons("\ue879");
        public static readonly MaterialIcons ic_feedback = new MaterialIcons("\ue87f");
        public static readonly MaterialIcons ic_fiber_manual_record = new MaterialIcons("\ue061");
        public static readonly MaterialIcons ic_file_upload = new MaterialIcons("\ue2c6");
        public static readonly MaterialIcons ic_filter_list = new MaterialIcons("\ue152");
        public static readonly MaterialIcons ic_find_in_page = new MaterialIcons("\ue880");
        public static readonly MaterialIcons ic_help_outline = new MaterialIcons("\ue8fd");
        public static readonly MaterialIcons ic_highlight_off = new MaterialIcons("\ue888");
        public static readonly MaterialIcons ic_info = new MaterialIcons("\ue88e");
        public static readonly MaterialIcons ic_info_outline = new MaterialIcons("\ue88f");
        public static readonly MaterialIcons ic_lens = new MaterialIcons("\ue3fa");
        public static readonly MaterialIcons ic_panorama_fish_eye = new MaterialIcons("\ue40c");
        public static readonly MaterialIcons ic_play_arrow = new MaterialIcons("\ue037");
        public static readonly MaterialIcons ic_radio_button_checked = new MaterialIcons("\ue837");
        public static readonly MaterialIcons ic_radio_button_unchecked = new MaterialIcons("\ue836");
        public static readonly MaterialIcons ic_remove_circle = new MaterialIcons("\ue15c");
        public static readonly MaterialIcons ic_remove_circle_outline = new MaterialIcons("\ue15d");
        public static readonly MaterialIcons ic_settings = new MaterialIcons("\ue8b8");
        public static readonly MaterialIcons ic_star = new MaterialIcons("\ue838");
        public static readonly MaterialIcons ic_star_border = new MaterialIcons("\ue83a");
        public static readonly MaterialIcons ic_storage = new MaterialIcons("\ue1db");
        public static readonly MaterialIcons ic_swap_vert = new MaterialIcons("\ue8d5");
        public static readonly MaterialIcons ic_sync = new MaterialIcons("\ue627");

        /// <summary>
        /// Set once in the constructor, this is the text the string conversion returns.
        /// </summary>
        readonly string _glyph;

        /// <summary>
        /// Private, so code outside this class can't make an icon from an arbitrary string.
        /// </summary>
        MaterialIcons(string glyph)
        {
            _glyph = glyph;
        }

        /// <summary>
        /// The renderers show the icon as the label or button text.
        /// </summary>
        public static implicit operator string(MaterialIcons icon)
        {
            // A null icon gives null rather than throwing, so an unset icon property yields null
            // text.
            return icon?._glyph;
        }
    }

    /// <summary>
    /// {c:MaterialIcons ic_name} in XAML gives the named icon.
    /// </summary>
    [ContentProperty(nameof(Name))]
    public class MaterialIconsExtension : IMarkupExtension<MaterialIcons>
    {
        /// <summary>
        /// ContentProperty lets the name be written bare, as in {c:MaterialIcons ic_check}, instead
        /// of Name=ic_check.
        /// </summary>
        public string Name { get; set; }

        public MaterialIcons ProvideValue(System.IServiceProvider serviceProvider)
        {
            // The service provider goes unused and a new converter is made per call. A non-null
            // result that isn't a MaterialIcons would throw InvalidCastException at this cast.
            return (MaterialIcons)new MaterialIconsConverter().ConvertFromInvariantString(Name);
        }

        /// <summary>
        /// The non-generic interface member forwards to the typed one, so either call gives the
        /// same instance.
        /// </summary>
        object IMarkupExtension.ProvideValue(System.IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
