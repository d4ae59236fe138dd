/*
 * Builds, in code, the view for a signature question: a one-cell Grid holding two stacked layouts,
 * one shown when the item's HasValue is true and one bound to its inverse. Bindings without a
 * source resolve against the BindingContext the Grid inherits, so they read HasValue, CornerRadius
 * and the two commands from the item. Bindings with questionGroupList as source read
 * EditingEnabled from that control's own BindingContext, so editing state follows the list's view
 * model rather than the item. The root Grid is returned as object.
 */
using TelviVo.AttachedProperties;
using TelviVo.CustomControls;
using TelviVo.DataModel.Enum;
using TelviVo.ViewModel.ValueConverters;
using SignaturePad.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
    public partial class QuestionAnswerListViewPage : ContentPage
    {
        internal object LoadSignatureTemplate()
        {
            object invertBoolConverter;
            // The page's resources are checked first, then the application's. If neither has the
            // key, invertBoolConverter stays null, "as IValueConverter" yields null, and the later
            // "inverted" bindings pass values through unchanged.
            if (!Resources.TryGetValue("InvertBoolConverter", out invertBoolConverter))
            {
                Application.Current.Resources.TryGetValue("InvertBoolConverter", out invertBoolConverter);
            }

            // One Auto row and one star column; both layouts are placed at row 0, column 0, so
            // they overlap and only their IsVisible bindings decide what is seen.
            Grid grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = GridLength.Auto
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });

            StackLayout sigTrueLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            Grid.SetRow(sigTrueLayout, 0);
            Grid.SetColumn(sigTrueLayout, 0);
            // No source is given, so HasValue is read from the item bound to this view.
            sigTrueLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasValue"));
            StackLayout iconLayout = new StackLayout
            {

                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };
            IconLabel signatureIconLabel = new IconLabel
            {
                FontSize = 20
            };
            // The icon is set through the converter from an icon name string, the same conversion
            // a XAML attribute would apply.
            signatureIconLabel.SetValue(IconLabel.IconProperty,
                new MaterialIconsConverter().ConvertFromInvariantString("ic_check_circle"));
            signatureIconLabel.TextColor = Color.Green;
            
            iconLayout.Children.Add(signatureIconLabel);

            StackLayout textLayout = new StackLayout
            {
                Margin = new Thickness(5, 0, 5, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Label labelSignatureSaved = new Label
            {
                Text = "Signature Saved ",
                FontSize = 16,
            };
            textLayout.Children.Add(labelSignatureSaved);

            sigTrueLayout.Children.Add(iconLayout);
            sigTrueLayout.Children.Add(textLayout);

            BorderedStackLayout addSignature = new BorderedStackLayout()
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.Green,
                BorderColor = Color.Gray,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            // With source questionGroupList the path starts at that control, so this hides the
            // replace button whenever the list's view model has EditingEnabled false.
            addSignature.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("BindingContext.EditingEnabled", source: questionGroupList));
            // All four corners take the same item CornerRadius value, so the button's rounding is
            // set per item rather than here.
            addSignature.SetBinding(BorderedStackLayout.TopLeftCornerRadiusProperty, new Binding("CornerRadius"));
            addSignature.SetBinding(BorderedStackLayout.BottomLeftCornerRadiusProperty, new Binding("CornerRadius"));
            addSignature.SetBinding(BorderedStackLayout.TopRightCornerRadiusProperty, new Binding("CornerRadius"));
            addSignature.SetBinding(BorderedStackLayout.BottomRightCornerRadiusProperty, new Binding("CornerRadius"));
            TapGestureRecognizer addSignatureTap = new TapGestureRecognizer();
            // Tapping runs the item's NewSignatureCommand; this button only appears while a
            // signature already exists.
            addSignatureTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("NewSignatureCommand"));
            addSignature.GestureRecognizers.Add(addSignatureTap);
            Label addSignatureLabel = new Label()
            {
                Text = "New Signature",
                FontSize = 14,
                TextColor = Color.White
            };

            addSignature.Children.Add(addSignatureLabel);
            sigTrueLayout.Children.Add(addSignature);

            StackLayout sigFalseLayout = new StackLayout();
            Grid.SetRow(sigFalseLayout, 0);
            Grid.SetColumn(sigFalseLayout, 0);
            // Uses the same HasValue path as sigTrueLayout, through the inverting converter, so
            // this layout is the no-signature state.
            sigFalseLayout.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("HasValue", converter: invertBoolConverter as IValueConverter));

            // Aligned to the start, unlike the centred New Signature button, and bound to
            // OpenSignatureModalCommand instead.
            BorderedStackLayout orderFormButton = new BorderedStackLayout()
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(10),
                BackgroundColor = Color.Green,
                BorderColor = Color.Gray
            };
            orderFormButton.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("BindingContext.EditingEnabled", source: questionGroupList));
            orderFormButton.SetBinding(BorderedStackLayout.TopLeftCornerRadiusProperty, new Binding("CornerRadius"));
            orderFormButton.SetBinding(BorderedStackLayout.BottomLeftCornerRadiusProperty, new Binding("CornerRadius"));
            orderFormButton.SetBinding(BorderedStackLayout.TopRightCornerRadiusProperty, new Binding("CornerRadius"));
            orderFormButton.SetBinding(BorderedStackLayout.BottomRightCornerRadiusProperty, new Binding("CornerRadius"));
            TapGestureRecognizer orderFormTap = new TapGestureRecognizer();
            orderFormTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OpenSignatureModalCommand"));
            orderFormButton.GestureRecognizers.Add(orderFormTap);
            Label headerOrderFormButton = new Label()
            {
                Text = "Create Signature",
                FontSize = 14,
                TextColor = Color.White
            };

            orderFormButton.Children.Add(headerOrderFormButton);
            sigFalseLayout.Children.Add(orderFormButton);

            Label headerOrderForm = new Label()
            {
                Text = "No Signature Found",
                FontSize = 14
            };
            // Inverts EditingEnabled, so with no signature the user sees either Create Signature
            // (editing on) or this message (editing off), never both.
            headerOrderForm.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("BindingContext.EditingEnabled",
                    converter: invertBoolConverter as IValueConverter,
                    source: questionGroupList));

            sigFalseLayout.Children.Add(headerOrderForm);
            // sigFalseLayout is added after sigTrueLayout, so it draws on top if both ever become
            // visible.
            grid.Children.Add(sigTrueLayout);
            grid.Children.Add(sigFalseLayout);

            return grid;
        }
    }
}
