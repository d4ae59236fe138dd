/*
 * Builds the image-answer section of the question page in code. It is a two-row grid: the top row
 * holds two green tap targets for taking or finding a picture plus a saved-image count, and the
 * bottom row is a horizontal scroll of images. Most parts bind by path to the inherited binding
 * context (ImageCount, HasImagesToDisplay, ImageValues and the two commands). Button visibility
 * instead binds to questionContainer's context.
 */
using TelviVo.CustomControls;
using TelviVo.DataModel;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace TelviVo.View
{
	public partial class QuestionAnswerPage : ContentPage
	{
		private Xamarin.Forms.View CreateImageAnswerView()
		{
			var grid = new Grid { RowSpacing = 20 };
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			// The auto row sizes to the header, and this star row gives the image scroll whatever
			// height remains.
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

			var header = new StackLayout { Margin = new Thickness(0, 0, 0, 30) };
			Grid.SetRow(header, 0);
			Grid.SetColumn(header, 0);

			var buttons = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			// The source is questionContainer, not the inherited context, so both buttons hide
			// whenever that container's EditingEnabled is false.
			buttons.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.EditingEnabled", source: questionContainer));
			buttons.Children.Add(CreatePictureButton("Take Picture", "CaptureImageCommand", new Thickness(0, 0, 5, 0)));
			buttons.Children.Add(CreatePictureButton("Find Picture", "FindImageCommand", new Thickness(5, 0, 0, 0)));
			header.Children.Add(buttons);

			var countRow = new StackLayout
			{
				Margin = new Thickness(0, 5, 0, 5),
				Orientation = StackOrientation.Horizontal
			};
			countRow.Children.Add(new Label { Text = "Saved Images: " });
			var countLabel = new Label();
			countLabel.SetBinding(Label.TextProperty, "ImageCount");
			countRow.Children.Add(countLabel);
			header.Children.Add(countRow);

			grid.Children.Add(header);

			var scroll = new CustomScrollView
			{
				Margin = new Thickness(0, 10, 0, 10),
				VerticalOptions = LayoutOptions.StartAndExpand,
				Orientation = ScrollOrientation.Horizontal
			};
			Grid.SetColumn(scroll, 0);
			Grid.SetRow(scroll, 1);
			// When HasImagesToDisplay is false, the scroll is hidden and only the header shows.
			scroll.SetBinding(VisualElement.IsVisibleProperty, "HasImagesToDisplay");

			var imageList = new ItemsStack
			{
				BackgroundColor = Color.Transparent,
				Orientation = StackOrientation.Horizontal
			};
			imageList.SetBinding(ItemsStack.ItemsSourceProperty, "ImageValues");
			imageList.SetValue(ItemsStack.DisableSelectionProperty, true);
			imageList.SetValue(ItemsStack.ItemTemplateProperty, CreateQuestionImageTemplate(imageList));

			scroll.Content = imageList;
			grid.Children.Add(scroll);

			return grid;
		}

		/// <summary>
		/// Returns a bordered panel that acts as a button. Its tap runs the command found at
		/// commandPath on the panel's inherited binding context, so the path must name a command
		/// property there.
		/// </summary>
		private BorderedStackLayout CreatePictureButton(string text, string commandPath, Thickness margin)
		{
			var button = new BorderedStackLayout
			{
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				Margin = margin,
				Padding = new Thickness(10),
				BackgroundColor = Color.Green
			};
			// All four corners bind to the same CornerRadius value, so they stay equal.
			button.SetBinding(BorderedStackLayout.TopLeftCornerRadiusProperty, "CornerRadius");
			button.SetBinding(BorderedStackLayout.BottomLeftCornerRadiusProperty, "CornerRadius");
			button.SetBinding(BorderedStackLayout.TopRightCornerRadiusProperty, "CornerRadius");
			button.SetBinding(BorderedStackLayout.BottomRightCornerRadiusProperty, "CornerRadius");
			button.SetValue(BorderedStackLayout.BorderColorProperty, Color.Gray);

			var tap = new TapGestureRecognizer();
			tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
			button.GestureRecognizers.Add(tap);

			button.Children.Add(new Label
			{
				Text = text,
				FontSize = 14,
				TextColor = Color.White
			});

			return button;
		}
	}
}
