/*
 * Builds the signature question's layout in code as a single-cell grid holding two stacked panels.
 * One panel appears when the bound HasValue is true and offers a "New Signature" button. The other
 * is bound to HasValue through the InvertBoolConverter resource and offers "Create Signature", or
 * a "No Signature Found" label. Every button is a rounded, tappable stack layout that is visible
 * only while questionContainer's context has EditingEnabled set, and it fires a command looked up
 * by path on the inherited binding context.
 */
using SignaturePad.Forms;

using Xamarin.Essentials;
using Xamarin.Forms;

using TelviVo.CustomControls;
using TelviVo.DataModel;
using TelviVo.DataModel.Entities;
using TelviVo.DataModel.Enum;
using TelviVo.Properties;
using TelviVo.SQLiteAccess;


namespace TelviVo.View
{
	public partial class QuestionAnswerPage : ContentPage
	{
        /// <summary>
        /// Builds the template shown for a signature question.
        /// </summary>
        private Grid LoadSignatureTemplate()
        {
            // Looks in the page's own Resources first and falls back to the application
            // dictionary, whose indexer throws if that key is missing there too.
            object converter;
            var invertBoolConverter = (IValueConverter)(Resources != null && Resources.TryGetValue("InvertBoolConverter", out converter)
                ? converter
                : Application.Current.Resources["InvertBoolConverter"]);

            // Both panels go into this one Auto row and Star column, so they overlap and only the
            // visibility bindings decide which one shows.
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // Signature already captured
            var savedPanel = new StackLayout { Margin = new Thickness(0, 10, 0, 10) };
            Grid.SetRow(savedPanel, 0);
            Grid.SetColumn(savedPanel, 0);
            // A bare path string binds against the binding context the grid inherits, not against
            // questionContainer.
            savedPanel.SetBinding(VisualElement.IsVisibleProperty, "HasValue");

            var savedRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            var savedIcon = new IconLabel
            {
                FontSize = 28,
                TextColor = Color.Green
            };
            // The icon glyph is produced by converting the name string, the same way a XAML
            // attribute value would be converted.
            savedIcon.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_check_circle"));
            savedRow.Children.Add(savedIcon);

            savedRow.Children.Add(new Label
            {
                Margin = new Thickness(5, 0, 5, 0),
                Text = "Signature Saved",
                FontSize = 20
            });
            savedPanel.Children.Add(savedRow);

            savedPanel.Children.Add(CreateSignatureButton("New Signature", "NewSignatureCommand"));
            grid.Children.Add(savedPanel);

            // No signature yet
            var emptyPanel = new StackLayout { Margin = new Thickness(0, 10, 0, 10) };
            Grid.SetRow(emptyPanel, 0);
            Grid.SetColumn(emptyPanel, 0);
            // Uses the same HasValue path as the saved panel, run through the converter, so the
            // two panels switch on a single property.
            emptyPanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasValue", converter: invertBoolConverter));

            emptyPanel.Children.Add(CreateSignatureButton("Create Signature", "OpenSignatureModalCommand"));

            var notFoundLabel = new Label
            {
                Text = "No Signature Found",
                FontSize = 18
            };
            // Binds through questionContainer so that the page-level editing flag is read rather
            // than the question's own context; it uses the same path as the button's visibility,
            // inverted, so the label and the button take turns.
            notFoundLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("BindingContext.EditingEnabled", converter: invertBoolConverter, source: questionContainer));
            emptyPanel.Children.Add(notFoundLabel);

            grid.Children.Add(emptyPanel);

            return grid;
        }

        private BorderedStackLayout CreateSignatureButton(string text, string commandPath)
        {
            var button = new BorderedStackLayout
            {
                Padding = new Thickness(10),
                Margin = new Thickness(0, 10, 0, 10),
                BackgroundColor = Color.Green,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // Any button built here stays hidden unless editing is enabled, so a read-only page
            // shows no way to change the signature.
            button.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.EditingEnabled", source: questionContainer));
            // All four corner radii follow one CornerRadius value from the inherited context.
            button.SetBinding(BorderedStackLayout.TopLeftCornerRadiusProperty, "CornerRadius");
            button.SetBinding(BorderedStackLayout.BottomLeftCornerRadiusProperty, "CornerRadius");
            button.SetBinding(BorderedStackLayout.TopRightCornerRadiusProperty, "CornerRadius");
            button.SetBinding(BorderedStackLayout.BottomRightCornerRadiusProperty, "CornerRadius");
            button.SetValue(BorderedStackLayout.BorderColorProperty, Color.Gray);

            var tap = new TapGestureRecognizer();
            // The command is resolved by path at bind time, for example "NewSignatureCommand",
            // against whatever binding context reaches the button.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            button.GestureRecognizers.Add(tap);

            button.Children.Add(new Label
            {
                Text = text,
                FontSize = 18,
                TextColor = Color.White
            });

            return button;
        }
	}
}
