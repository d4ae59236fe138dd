/*
 * Builds the recent-locations card as a view tree: a framed three-row grid holding an image header
 * with a bound title, a middle row that switches between a loading/message panel and a bound item
 * list, and a footer with settings and see-more tap targets. LoadDataTemplate creates and wires
 * every element, resolving its converter through FindResource, which checks the card dictionary
 * before the application resources. The item list's row template is delegated to
 * ModuleCardTemplate.PrimaryAttributeRowTemplate, which receives this template's objects ahead of
 * the inherited parentValues together with the same root.
 */
using System;
using TelviVo.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TelviVo.Styles
{
  public partial class CardTemplates : ResourceDictionary
  {
    private sealed partial class RecentLocationsCardTemplate
    {
      /// <summary>
      /// Chain of enclosing objects supplied by the caller; it must be set before LoadDataTemplate
      /// runs, because its length sizes the row template's chain.
      /// </summary>
      internal object[] parentValues;
      /// <summary>
      /// Owning dictionary, searched first by FindResource and handed on unchanged to the row
      /// template loader.
      /// </summary>
      internal CardTemplates root;

      /// <summary>
      /// Returns a new Frame on each call, so every card instance gets its own controls and
      /// bindings against its own BindingContext.
      /// </summary>
      internal object LoadDataTemplate()
      {
        // The same converter instance flips three visibility bindings below, so the status panel
        // and the list show in turn rather than together.
        var invertBoolConverter = FindResource("InvertBoolConverter") as IValueConverter;

        var cardFrame = new Frame
        {
          HasShadow = true,
          OutlineColor = Color.Gray,
          Padding = new Thickness(0d)
        };

        // Row 0 is the header, row 1 holds the overlapping status panel and list, and row 2 is the
        // footer; all rows are sized to their content.
        var cardGrid = new Grid { ColumnSpacing = 0d, RowSpacing = 0d };
        cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

        var headerStack = new StackLayout
        {
          VerticalOptions = LayoutOptions.Center,
          Margin = new Thickness(0d, 0d, 0d, 5d)
        };
        Grid.SetRow(headerStack, 0);
        Grid.SetColumn(headerStack, 0);

        var headerLayout = new RelativeLayout();
        var headerImage = new Image
        {
          Source = ImageSource.FromFile("Mobile_MyLocations.png"),
          Aspect = Aspect.AspectFill,
          HorizontalOptions = LayoutOptions.FillAndExpand
        };
        // The header image follows the layout's full width but keeps a fixed height, cropped by
        // AspectFill.
        RelativeLayout.SetWidthConstraint(headerImage, Constraint.RelativeToParent(parent => parent.Width));
        headerImage.HeightRequest = 88d;
        ((System.Collections.Generic.ICollection<Xamarin.Forms.View>)headerLayout.Children).Add(headerImage);

        var titleLabel = new MultiLineLabel();
        titleLabel.SetBinding(Label.TextProperty, "CardTitle");
        titleLabel.SetValue(MultiLineLabel.LineCountProperty, 1);
        titleLabel.SetValue(Label.FontSizeProperty, 28d);
        titleLabel.SetValue(Label.TextColorProperty, Color.White);
        titleLabel.SetValue(Label.LineBreakModeProperty, LineBreakMode.NoWrap);
        titleLabel.SetValue(Label.FontAttributesProperty, FontAttributes.Bold);
        // The title is placed by fractions of the header's size: in a 300 by 88 header it starts
        // at x = 90 and y = 35.2, so it lies over the lower right of the image.
        RelativeLayout.SetXConstraint(titleLabel, Constraint.RelativeToParent(parent => parent.Width * 0.3));
        RelativeLayout.SetYConstraint(titleLabel, Constraint.RelativeToParent(parent => parent.Height * 0.4));
        ((System.Collections.Generic.ICollection<Xamarin.Forms.View>)headerLayout.Children).Add(titleLabel);
        headerStack.Children.Add(headerLayout);
        cardGrid.Children.Add(headerStack);

        var statusStack = new StackLayout
        {
          VerticalOptions = LayoutOptions.CenterAndExpand,
          HorizontalOptions = LayoutOptions.CenterAndExpand
        };
        Grid.SetRow(statusStack, 1);
        Grid.SetColumn(statusStack, 0);
        // Shown only while ShowCardContent is false, so this panel takes row 1 whenever the list
        // is hidden.
        statusStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowCardContent", converter: invertBoolConverter));

        var loadingIndicator = new ActivityIndicator
        {
          Margin = new Thickness(0d, 15d, 0d, 15d),
          Color = Color.Green
        };
        loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "CardIsLoading");
        // The indicator is hidden as well as stopped when loading ends, so it leaves no empty
        // space above the message.
        loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, "CardIsLoading");
        statusStack.Children.Add(loadingIndicator);

        var messageLabel = new Label { Margin = new Thickness(10d, 15d, 10d, 15d) };
        messageLabel.SetBinding(Label.TextProperty, "CardMessage");
        messageLabel.SetValue(Label.TextColorProperty, Color.Gray);
        messageLabel.SetValue(Label.FontSizeProperty, 12d);
        // The message shows only when CardIsLoading is false, so within the panel the spinner and
        // the text swap places.
        messageLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("CardIsLoading", converter: invertBoolConverter));
        statusStack.Children.Add(messageLabel);
        cardGrid.Children.Add(statusStack);

        // Shares row 1 with the status panel; its visibility uses the plain ShowCardContent value,
        // the opposite of the panel's.
        var itemsStack = new ItemsStack();
        Grid.SetRow(itemsStack, 1);
        Grid.SetColumn(itemsStack, 0);
        itemsStack.SetBinding(ItemsStack.ItemsSourceProperty, "DisplayedContentList");
        itemsStack.SetValue(ItemsStack.DisableSelectionProperty, true);
        itemsStack.SetValue(VisualElement.BackgroundColorProperty, Color.Transparent);
        itemsStack.SetBinding(VisualElement.IsVisibleProperty, "ShowCardContent");

        var itemTemplate = new DataTemplate();
        // Four slots come first, holding this template's own objects from the innermost outward,
        // then the inherited chain: with two parentValues the array has six entries and the copies
        // land at indices 4 and 5.
        var itemTemplateParents = new object[parentValues.Length + 4];
        Array.Copy(parentValues, 0, itemTemplateParents, 4, parentValues.Length);
        itemTemplateParents[0] = itemTemplate;
        itemTemplateParents[1] = itemsStack;
        itemTemplateParents[2] = cardGrid;
        itemTemplateParents[3] = cardFrame;
        // The row loader gets the longer chain and the same root, so its resource lookups search
        // the same dictionary as this template.
        var itemTemplateLoader = new ModuleCardTemplate.PrimaryAttributeRowTemplate();
        itemTemplateLoader.parentValues = itemTemplateParents;
        itemTemplateLoader.root = root;
        ((IDataTemplate)itemTemplate).LoadTemplate = itemTemplateLoader.LoadDataTemplate;
        itemsStack.SetValue(ItemsStack.ItemTemplateProperty, itemTemplate);
        cardGrid.Children.Add(itemsStack);

        // The two 5* columns split the footer width equally, settings on the left and see-more on
        // the right.
        var footerGrid = new Grid { Margin = new Thickness(0d, 2.5, 0d, 2.5) };
        Grid.SetRow(footerGrid, 2);
        Grid.SetColumn(footerGrid, 0);
        footerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
        footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5d, GridUnitType.Star) });
        footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5d, GridUnitType.Star) });

        var settingsStack = new StackLayout
        {
          Padding = new Thickness(10d),
          VerticalOptions = LayoutOptions.Center,
          HorizontalOptions = LayoutOptions.FillAndExpand
        };
        Grid.SetRow(settingsStack, 0);
        Grid.SetColumn(settingsStack, 0);
        var settingsTap = new TapGestureRecognizer();
        // Tapping anywhere in the padded stack runs the bound command, not just tapping the icon.
        settingsTap.SetBinding(TapGestureRecognizer.CommandProperty, "GoToSettingsCommand");
        settingsStack.GestureRecognizers.Add(settingsTap);

        var settingsIcon = new IconLabel();
        // The icon name is turned into an icon value by the converter before it is stored on the
        // label.
        settingsIcon.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_settings"));
        settingsIcon.SetValue(Label.FontSizeProperty, 22d);
        settingsIcon.SetValue(Label.TextColorProperty, Color.Gray);
        settingsIcon.SetValue(Xamarin.Forms.View.HorizontalOptionsProperty, LayoutOptions.Start);
        settingsStack.Children.Add(settingsIcon);
        footerGrid.Children.Add(settingsStack);

        var seeMoreStack = new StackLayout
        {
          Padding = new Thickness(10d),
          VerticalOptions = LayoutOptions.Center,
          HorizontalOptions = LayoutOptions.FillAndExpand
        };
        Grid.SetRow(seeMoreStack, 0);
        Grid.SetColumn(seeMoreStack, 1);
        // See-more shows only when the list does, while the settings link stays visible during
        // loading and messages.
        seeMoreStack.SetBinding(VisualElement.IsVisibleProperty, "ShowCardContent");
        var seeMoreTap = new TapGestureRecognizer();
        seeMoreTap.SetBinding(TapGestureRecognizer.CommandProperty, "GoToSeeListCommand");
        seeMoreStack.GestureRecognizers.Add(seeMoreTap);

        var seeMoreLabel = new Label();
        seeMoreLabel.SetValue(Label.TextProperty, "SEE MORE");
        seeMoreLabel.SetValue(Label.FontSizeProperty, 14d);
        seeMoreLabel.SetValue(Label.TextColorProperty, Color.Gray);
        seeMoreLabel.SetValue(Xamarin.Forms.View.HorizontalOptionsProperty, LayoutOptions.End);
        seeMoreStack.Children.Add(seeMoreLabel);
        footerGrid.Children.Add(seeMoreStack);
        cardGrid.Children.Add(footerGrid);

        // The finished grid becomes the frame's only content; the frame is the root returned to
        // the template system.
        cardFrame.Content = cardGrid;
        return cardFrame;
      }

      /// <summary>
      /// Looks up key in the card's dictionary, then in the current application's resources, and
      /// returns null if neither holds it.
      /// </summary>
      private object FindResource(string key)
      {
        object value;
        var dictionary = root as ResourceDictionary;
        if (dictionary != null && dictionary.TryGetValue(key, out value))
          return value;
        // Each object is tested for null before use, so a lookup made while no application is
        // current falls through to null.
        if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
          return value;
        return null;
      }
    }
  }
}
