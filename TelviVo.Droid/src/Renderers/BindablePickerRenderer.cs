using TelviVo.CustomControls;
using TelviVo.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Content;
using Android.Widget;
using Android.Graphics.Drawables;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Graphics;
using System;
using ListView = Android.Widget.ListView;

[assembly: ExportRenderer(typeof(BindablePicker), typeof(BindablePickerRenderer))]
namespace TelviVo.Droid.Renderers
{
    public class BindablePickerRenderer : PickerRenderer
    {
        ListView listView;
        List<string> items;
        AlertDialog dialog;
        BindablePicker view;

        public BindablePickerRenderer(Context context) : base(context)
        {

        }
        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {

            base.OnElementChanged(e);

            Drawable img = Resources.GetDrawable(2131165308);
            img.SetBounds(3, 3, 3, 3);

            if (Control != null)
            {

                if (Element != null)
                {
                    // The handler is added on every element change and never removed.
                    Control.Click += ControlClick;
                }

                if (e.NewElement is BindablePicker bPicker)
                {

                    if (bPicker.FontSize > 0)
                    {
                        Control.TextSize = (float)bPicker.FontSize;
                    }
                    // Prevent the text from being vertically centered and allow multiple lines.
                    Control.SetSingleLine(false);
                    // LineCount from the picker caps the wrapped lines; text beyond it is cut off.
                    Control.SetMaxLines(bPicker.LineCount);
                }

                // The drawable bounds set above are replaced, since WithIntrinsicBounds uses the
                // image's own size.
                Control.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, img, null);

                // Set the border to be a rounded rectangle.
                GradientDrawable gd = new GradientDrawable();
                gd.SetColor((int)Android.Graphics.Color.Transparent);
                gd.SetCornerRadius(14);
                gd.SetStroke(2, Android.Graphics.Color.Gray);

                // Set the background property depending on OS version.
                if ((int)Android.OS.Build.VERSION.SdkInt < 16)
                {
                    Control.SetBackgroundDrawable(gd);
                }
                else
                {
                    Control.SetBackground(gd);
                }
            }
        }

        private void ControlClick(object sender, EventArgs e)
        {
            // Fields are overwritten per click; the item and text handlers use the most recent
            // dialog and list.
            view = (BindablePicker)Element;
            if (view == null) return;
            // Items are snapshotted at click time, so later changes to the picker's items do not
            // show in an open dialog.
            items = view.Items.ToList();

            // Create a dialog.
            var alert = new AlertDialog.Builder(Control.Context);
            dialog = alert.Create();

            // Create a layout and add the search text field and list view.
            LinearLayout layout = new LinearLayout(Control.Context) { Orientation = Orientation.Vertical };
            EditText search = new EditText(Control.Context);
            search.TextChanged += Text_TextChanged;
            layout.AddView(search);

            listView = new ListView(Control.Context)
            {
                // Populate the list view with the items from the Picker source.
                Adapter = new ArrayAdapter<string>(Control.Context, Android.Resource.Layout.SimpleExpandableListItem1, items.ToArray()),
                Divider = new ColorDrawable(Android.Graphics.Color.Gray),
                DividerHeight = 1,
                // Needed for the filter.
                TextFilterEnabled = true
            };
            listView.ItemClick += ListView_ItemClick;

            // Add the list view to the layout.
            layout.AddView(listView);

            // Set layout view on the dialog.
            dialog.SetView(layout);
            // Create a close button and add an event to cancel the dialog.
            dialog.SetButton("Cancel", (obj, args) => { dialog.Cancel(); });

            // Open the soft input keyboard - this can be closed with the back button.
            dialog.Window.SetSoftInputMode(SoftInput.StateVisible);
            // Show the assembled dialog.
            dialog.Show();
        }

        private void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var itemValue = (string)e.Parent.GetItemAtPosition(e.Position);
            // Read the item before clearing the filter, since filtered positions differ from
            // positions in the full list.
            listView.ClearTextFilter();
            // IndexOf returns the first match, so with duplicate labels the earliest one is
            // selected.
            view.SelectedIndex = items.IndexOf(itemValue);

            // Cancel the dialog window.
            dialog.Cancel();
        }

        private void Text_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // An empty query clears the filter so the full list is shown again.
            if (string.IsNullOrEmpty(e.Text.ToString()))
            {
                listView.ClearTextFilter();
            }
            else
            {
                listView.SetFilterText(e.Text.ToString());
            }
        }
    }
}
