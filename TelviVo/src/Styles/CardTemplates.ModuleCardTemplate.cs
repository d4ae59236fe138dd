/*
 * Builds the visual tree of a module card in code: a header row holding a tappable favorite area
 * and a primary attribute label, above a one-unit divider row. LoadDataTemplate creates each
 * element and binds it to properties and commands of the item's binding context. It gets the
 * shared inverting converter through FindResource, which searches parentValues and then
 * application resources, and throws if the key is in neither.
 */
using System;
using System.CodeDom.Compiler;
using TelviVo.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.Styles
{
	public partial class CardTemplates : ResourceDictionary
	{
		private sealed partial class TemplateLoaders
		{
			internal sealed partial class ModuleCardTemplate
			{
				/// <summary>
				/// Enclosing visual elements or resource dictionaries, searched front to back by
				/// FindResource; null goes straight to application resources.
				/// </summary>
				internal object[] parentValues;

				internal object LoadDataTemplate()
				{
					// Row 0 sizes to the header, row 1 is fixed at one unit for the divider, and
					// the single star column takes the full width.
					var grid = new Grid();
					grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
					grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
					grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

					// Resolved once and shared by every inverted binding below; a missing key
					// throws here, before any element is built.
					var invertBoolConverter = (IValueConverter)FindResource("InvertBoolConverter");

					var headerLayout = new StackLayout();
					headerLayout.Padding = new Thickness(10, 0, 10, 0);
					Grid.SetRow(headerLayout, 0);
					Grid.SetColumn(headerLayout, 0);
					headerLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
					headerLayout.Orientation = StackOrientation.Horizontal;

					var detailsTap = new TapGestureRecognizer();
					detailsTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("NavigateToModuleDetailsCommand"));
					headerLayout.GestureRecognizers.Add(detailsTap);

					var favoriteLayout = new StackLayout();
					favoriteLayout.Padding = new Thickness(10, 15, 10, 15);
					favoriteLayout.VerticalOptions = LayoutOptions.FillAndExpand;
					// Hidden while IsTogglingFavorite is true, so the star area cannot be tapped
					// during a toggle.
					favoriteLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTogglingFavorite", converter: invertBoolConverter));

					var favoriteTap = new TapGestureRecognizer();
					favoriteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("FavoriteTappedCommand"));
					favoriteLayout.GestureRecognizers.Add(favoriteTap);

					var busyIndicator = new ActivityIndicator();
					busyIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTogglingFavorite"));
					busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsTogglingFavorite"));
					busyIndicator.Color = Color.Green;
					busyIndicator.HorizontalOptions = LayoutOptions.CenterAndExpand;
					busyIndicator.VerticalOptions = LayoutOptions.CenterAndExpand;
					// iOS keeps full size, Android halves it, and any other platform leaves the
					// scale at 0.
					double scale = 0d;
					if (Device.RuntimePlatform == Device.iOS)
					{
						scale = 1d;
					}
					else if (Device.RuntimePlatform == Device.Android)
					{
						scale = 0.5;
					}
					busyIndicator.Scale = scale;
					favoriteLayout.Children.Add(busyIndicator);

					var emptyStar = new IconLabel();
					emptyStar.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_star_border"));
					emptyStar.TextColor = Color.Gray;
					emptyStar.FontSize = 32;
					emptyStar.HorizontalOptions = LayoutOptions.Center;
					emptyStar.VerticalOptions = LayoutOptions.Center;
					// Both stars bind IsFavorite, one through the inverting converter, so only one
					// shows at a time: false shows the gray outline, true the filled star.
					emptyStar.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFavorite", converter: invertBoolConverter));
					favoriteLayout.Children.Add(emptyStar);

					var filledStar = new IconLabel();
					filledStar.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_star"));
					filledStar.TextColor = Color.FromHex("#FFC400");
					filledStar.FontSize = 32;
					filledStar.HorizontalOptions = LayoutOptions.Center;
					filledStar.VerticalOptions = LayoutOptions.Center;
					filledStar.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFavorite"));
					favoriteLayout.Children.Add(filledStar);

					headerLayout.Children.Add(favoriteLayout);

					var attributeLabel = new Label();
					// Rebinding BindingContext makes the Text path below resolve against this
					// object, so the label shows PrimaryModuleAttributeContent.Value.
					attributeLabel.SetBinding(BindableObject.BindingContextProperty, new Binding("PrimaryModuleAttributeContent"));
					attributeLabel.SetBinding(Label.TextProperty, new Binding("Value"));
					attributeLabel.FontSize = 14;
					attributeLabel.TextColor = Color.Gray;
					attributeLabel.HeightRequest = 40;
					attributeLabel.VerticalTextAlignment = TextAlignment.Center;
					headerLayout.Children.Add(attributeLabel);

					grid.Children.Add(headerLayout);

					var dividerLayout = new StackLayout();
					Grid.SetRow(dividerLayout, 1);
					Grid.SetColumn(dividerLayout, 0);

					var divider = new BoxView();
					divider.BackgroundColor = Color.FromHex("#E5EAF5");
					divider.HeightRequest = 1;
					divider.HorizontalOptions = LayoutOptions.FillAndExpand;
					dividerLayout.Children.Add(divider);

					grid.Children.Add(dividerLayout);

					return grid;
				}

				/// <summary>
				/// Returns the first match: each parentValues entry is checked in order, using a
				/// VisualElement's Resources or the entry itself if it is a ResourceDictionary.
				/// Entries of other types are skipped, and a key defined in two entries comes from
				/// the earlier one.
				/// </summary>
				private object FindResource(string key)
				{
					object value;
					if (parentValues != null)
					{
						foreach (var parent in parentValues)
						{
							var element = parent as VisualElement;
							var resources = element != null ? element.Resources : parent as ResourceDictionary;
							if (resources != null && resources.TryGetValue(key, out value))
							{
								return value;
							}
						}
					}

					// Last fallback, skipped when there is no current application.
					if (Application.Current != null && Application.Current.Resources != null
						&& Application.Current.Resources.TryGetValue(key, out value))
					{
						return value;
					}

					// The key was in neither source, so loading fails instead of returning null.
					throw new InvalidOperationException($"StaticResource not found for key {key}");
				}
			}
		}
	}
}
