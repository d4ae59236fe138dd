/*
 * Builds, in code, the control tree for one question row of a question-and-answer list. The row
 * has a header with a required marker, description and help icon, then an optional score, help
 * text, a previous answer with an Apply button, and show and hide buttons for additional
 * questions. Below that sit an answer view and a separator line. Almost every visible part is
 * bound by property name to the row's binding context, so the item's properties decide visibility
 * and text. The answer view picks its template through triggers on QuestionType, and on
 * QuestionDisplayType for Select. FindResource fetches each template and converter while the tree
 * is built, searching parentValues before the application resources and throwing when a key is
 * missing.
 */
namespace TelviVo.View
{
    using System.Collections.Generic;

    using TelviVo.CustomControls;
    using TelviVo.DataModel.Enum;

    using Xamarin.Forms;

    public partial class QuestionAnswerListViewPage : ContentPage
    {
        private sealed partial class ItemTemplateScope
        {
            internal sealed partial class QuestionItemTemplate
            {
                /// <summary>
                /// FindResource searches these objects in array order before it tries the
                /// application resources. It skips entries that are not VisualElements, and when
                /// the array is null only the application resources are searched.
                /// </summary>
                internal object[] parentValues;

                /// <summary>
                /// Creates a new control tree on every call, so each list row gets its own
                /// controls, and the returned object is the outer Grid. Resources are looked up
                /// during the build, so a missing template or converter key throws
                /// KeyNotFoundException from this method.
                /// </summary>
                internal object LoadDataTemplate()
                {
                    // Binding IsVisible lets the item's own data hide the whole row.
                    var itemGrid = new Grid { RowSpacing = 15 };
                    itemGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible"));
                    // Three rows: the question panel and the answer view size to their content,
                    // and row 2 is fixed at one unit for the separator line.
                    itemGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    itemGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                    itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                    // The 20-unit top margin here, the answer view's 20-unit bottom margin and the
                    // grid's RowSpacing of 15 together set the gap around each question.
                    var questionPanel = new StackLayout { Margin = new Thickness(0, 20, 0, 0) };
                    Grid.SetRow(questionPanel, 0);
                    Grid.SetColumn(questionPanel, 0);

                    var headerRow = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        VerticalOptions = LayoutOptions.Center
                    };

                    var requiredLabel = new Label
                    {
                        Text = "*",
                        TextColor = Color.Red,
                        FontSize = 25,
                        HorizontalOptions = LayoutOptions.Start
                    };
                    // The red asterisk shows only while IsRequired is true.
                    requiredLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsRequired"));
                    headerRow.Children.Add(requiredLabel);

                    var descriptionLabel = new Label
                    {
                        VerticalOptions = LayoutOptions.Center,
                        FontSize = 16,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };
                    descriptionLabel.SetBinding(Label.TextProperty, new Binding("QuestionDto.Description"));
                    // Link questions hide the description. InvertBoolConverter comes from
                    // FindResource, which throws if the key is in neither parentValues nor the
                    // application resources.
                    descriptionLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLinkQuestion", converter: (IValueConverter)FindResource("InvertBoolConverter")));
                    headerRow.Children.Add(descriptionLabel);

                    var helpIconPanel = new StackLayout();
                    // The help icon sits inside this panel, so it shows only when the question is
                    // not a link question and HasHelpText is also true.
                    helpIconPanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLinkQuestion", converter: (IValueConverter)FindResource("InvertBoolConverter")));

                    var helpIcon = new IconLabel
                    {
                        FontSize = 25,
                        TextColor = Color.Gray,
                        HorizontalOptions = LayoutOptions.End
                    };
                    helpIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasHelpText"));
                    // The glyph is set once through the converter instead of being bound, so every
                    // row shows the same help icon.
                    helpIcon.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_help_outline"));
                    var helpTap = new TapGestureRecognizer();
                    // Tapping the icon runs the item's ShowHelpTextCommand. Nothing in this method
                    // changes HelpTextIsVisible directly.
                    helpTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ShowHelpTextCommand"));
                    helpIcon.GestureRecognizers.Add(helpTap);
                    helpIconPanel.Children.Add(helpIcon);
                    headerRow.Children.Add(helpIconPanel);
                    questionPanel.Children.Add(headerRow);

                    var scorePanel = new StackLayout();
                    // The score line shows only when ShowScoringForQuestion is true, and its text
                    // comes ready-made from QuestionScoreDisplayText.
                    scorePanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowScoringForQuestion"));
                    var scoreLabel = new Label { FontSize = 11 };
                    scoreLabel.SetBinding(Label.TextProperty, new Binding("QuestionScoreDisplayText"));
                    scorePanel.Children.Add(scoreLabel);
                    questionPanel.Children.Add(scorePanel);

                    var helpTextPanel = new StackLayout();
                    // Visibility works on two levels: the outer panel hides help text for link
                    // questions, and the inner container follows HelpTextIsVisible, so the text
                    // appears only when both allow it.
                    helpTextPanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLinkQuestion", converter: (IValueConverter)FindResource("InvertBoolConverter")));
                    var helpTextContainer = new StackLayout { VerticalOptions = LayoutOptions.Center };
                    helpTextContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding("HelpTextIsVisible"));
                    var helpTextLabel = new Label { FontSize = 16 };
                    helpTextLabel.SetBinding(Label.TextProperty, new Binding("QuestionDto.HelpText"));
                    helpTextContainer.Children.Add(helpTextLabel);
                    helpTextPanel.Children.Add(helpTextContainer);
                    questionPanel.Children.Add(helpTextPanel);

                    var previousAnswerPanel = new StackLayout();
                    // The whole previous-answer row, Apply button included, stays hidden unless
                    // DisplayPreviousAnswer is true.
                    previousAnswerPanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DisplayPreviousAnswer"));

                    var previousAnswerGrid = new Grid { ColumnSpacing = 5 };
                    previousAnswerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    // The star widths 3, 5.5 and 1.5 add up to 10, so the caption, value and Apply
                    // columns get 30%, 55% and 15% of the row width.
                    previousAnswerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                    previousAnswerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5.5, GridUnitType.Star) });
                    previousAnswerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });

                    var previousAnswerCaptionPanel = new StackLayout { VerticalOptions = LayoutOptions.Center };
                    Grid.SetRow(previousAnswerCaptionPanel, 0);
                    Grid.SetColumn(previousAnswerCaptionPanel, 0);
                    previousAnswerCaptionPanel.Children.Add(new Label { Text = "Previous Answer:", FontSize = 12 });
                    previousAnswerGrid.Children.Add(previousAnswerCaptionPanel);

                    var previousAnswerValuePanel = new StackLayout { VerticalOptions = LayoutOptions.Center };
                    Grid.SetRow(previousAnswerValuePanel, 0);
                    Grid.SetColumn(previousAnswerValuePanel, 1);
                    var previousAnswerTap = new TapGestureRecognizer();
                    // A tap anywhere on the value panel, not just on the text, runs
                    // ShowPreviousAnswerDetailsCommand.
                    previousAnswerTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ShowPreviousAnswerDetailsCommand"));
                    previousAnswerValuePanel.GestureRecognizers.Add(previousAnswerTap);

                    var previousAnswerLabel = new MultiLineLabel
                    {
                        HorizontalOptions = LayoutOptions.Start,
                        FontSize = 12,
                        LineBreakMode = LineBreakMode.TailTruncation
                    };
                    previousAnswerLabel.SetBinding(Label.TextProperty, new Binding("PreviousAnswerDisplayValue"));
                    // With LineCount 3 and tail truncation, a long previous answer is cut off
                    // after three lines.
                    previousAnswerLabel.SetValue(MultiLineLabel.LineCountProperty, 3);
                    previousAnswerValuePanel.Children.Add(previousAnswerLabel);
                    previousAnswerGrid.Children.Add(previousAnswerValuePanel);

                    var applyPanel = new StackLayout { VerticalOptions = LayoutOptions.Center };
                    Grid.SetRow(applyPanel, 0);
                    Grid.SetColumn(applyPanel, 2);
                    // The Apply column has its own visibility binding, so Apply can be hidden
                    // while the previous answer still shows.
                    applyPanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DisplayApplyPreviousAnswerButton"));

                    var applyButton = new BorderedStackLayout
                    {
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.End,
                        Padding = new Thickness(5),
                        BackgroundColor = Color.Green
                    };
                    // All four corners bind to the same CornerRadius property of the item, so the
                    // rounding comes from the item's data rather than a fixed value.
                    applyButton.SetBinding(BorderedStackLayout.TopLeftCornerRadiusProperty, new Binding("CornerRadius"));
                    applyButton.SetBinding(BorderedStackLayout.BottomLeftCornerRadiusProperty, new Binding("CornerRadius"));
                    applyButton.SetBinding(BorderedStackLayout.TopRightCornerRadiusProperty, new Binding("CornerRadius"));
                    applyButton.SetBinding(BorderedStackLayout.BottomRightCornerRadiusProperty, new Binding("CornerRadius"));
                    var applyTap = new TapGestureRecognizer();
                    applyTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ApplyPreviousAnswerCommand"));
                    applyButton.GestureRecognizers.Add(applyTap);
                    applyButton.Children.Add(new Label { Text = "Apply", FontSize = 12, TextColor = Color.White });
                    applyPanel.Children.Add(applyButton);
                    previousAnswerGrid.Children.Add(applyPanel);

                    previousAnswerPanel.Children.Add(previousAnswerGrid);
                    questionPanel.Children.Add(previousAnswerPanel);

                    // The panel starts hidden. The multi-trigger sets IsVisible to true only while
                    // HasAdditionalQuestions matches "true" and AdditionalQuestionsRequired
                    // matches "false". When either condition stops matching, the panel goes back
                    // to its hidden base value.
                    var additionalQuestionsPanel = new StackLayout { IsVisible = false };
                    var additionalQuestionsTrigger = new MultiTrigger(typeof(StackLayout));
                    additionalQuestionsTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("HasAdditionalQuestions"), Value = "true" });
                    additionalQuestionsTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("AdditionalQuestionsRequired"), Value = "false" });
                    additionalQuestionsTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
                    additionalQuestionsPanel.Triggers.Add(additionalQuestionsTrigger);

                    // Show and Hide both run ShowAdditionalQuestionsCommand and swap visibility on
                    // AdditionalQuestionsShown. When it matches "false" only Show is visible, and
                    // when it matches "true" only Hide is. If it matches neither, both keep their
                    // base value of false.
                    var showAdditionalButton = new Button { Text = "Show Additional Questions", IsVisible = false };
                    showAdditionalButton.SetBinding(Button.CommandProperty, new Binding("ShowAdditionalQuestionsCommand"));
                    showAdditionalButton.Triggers.Add(CreateAdditionalQuestionsTrigger("false", true));
                    showAdditionalButton.Triggers.Add(CreateAdditionalQuestionsTrigger("true", false));
                    additionalQuestionsPanel.Children.Add(showAdditionalButton);

                    var hideAdditionalButton = new Button { Text = "Hide Additional Questions", IsVisible = false };
                    hideAdditionalButton.SetBinding(Button.CommandProperty, new Binding("ShowAdditionalQuestionsCommand"));
                    hideAdditionalButton.Triggers.Add(CreateAdditionalQuestionsTrigger("false", false));
                    hideAdditionalButton.Triggers.Add(CreateAdditionalQuestionsTrigger("true", true));
                    additionalQuestionsPanel.Children.Add(hideAdditionalButton);

                    questionPanel.Children.Add(additionalQuestionsPanel);
                    itemGrid.Children.Add(questionPanel);

                    // The answer editor's ItemTemplate is set only by the triggers below. If
                    // QuestionType matches none of them, no trigger sets a template.
                    var answerView = new DataTemplateView { Margin = new Thickness(0, 0, 0, 20) };
                    Grid.SetRow(answerView, 1);
                    Grid.SetColumn(answerView, 0);
                    // Each template is resolved now and stored in the trigger's setter, so later
                    // changes to the resource dictionaries do not affect rows already built. For
                    // example, an item with QuestionType Email fires only the Email trigger, which
                    // sets ItemTemplate to the EmailTemplate resource.
                    AddTemplateTrigger(answerView, QuestionType.ExternalLink, "ExternalLinkTemplate");
                    AddTemplateTrigger(answerView, QuestionType.Email, "EmailTemplate");
                    AddTemplateTrigger(answerView, QuestionType.Text, "TextTemplate");
                    AddTemplateTrigger(answerView, QuestionType.TextArea, "TextAreaTemplate");
                    AddTemplateTrigger(answerView, QuestionType.Numeric, "NumericTemplate");
                    AddTemplateTrigger(answerView, QuestionType.Date, "DateTemplate");
                    AddTemplateTrigger(answerView, QuestionType.Time, "TimeTemplate");
                    // DateTime reuses the date template; there is no separate date-and-time
                    // template key.
                    AddTemplateTrigger(answerView, QuestionType.DateTime, "DateTemplate");
                    AddTemplateTrigger(answerView, QuestionType.Image, "ImageTemplate");
                    // Select needs both QuestionType and QuestionDisplayType to match. A
                    // display type other than these three gets no template.
                    AddTemplateTrigger(answerView, QuestionType.Select, QuestionDisplayType.DropdownBox, "DropDownTemplate");
                    AddTemplateTrigger(answerView, QuestionType.Select, QuestionDisplayType.RadioButtons, "RadioButtonTemplate");
                    AddTemplateTrigger(answerView, QuestionType.Select, QuestionDisplayType.MultiSelectCheckboxes, "MultiSelectCheckboxesTemplate");
                    AddTemplateTrigger(answerView, QuestionType.Phone, "PhoneTemplate");
                    AddTemplateTrigger(answerView, QuestionType.Signature, "SignatureTemplate");
                    AddTemplateTrigger(answerView, QuestionType.UserGroup, "UserGroupTemplate");
                    AddTemplateTrigger(answerView, QuestionType.WorkOrder, "WorkOrderTemplate");
                    AddTemplateTrigger(answerView, QuestionType.File, "FileTemplate");
                    itemGrid.Children.Add(answerView);

                    // The negative horizontal padding lays the line out 10 units past each side of
                    // the panel, which widens the divider beyond the row's content width.
                    var separatorPanel = new StackLayout { Padding = new Thickness(-10, 0, -10, 0) };
                    Grid.SetRow(separatorPanel, 2);
                    Grid.SetColumn(separatorPanel, 0);
                    // An item can drop the divider through DisplaySeparatorLine. Row 2 has a fixed
                    // height, so it keeps its one unit either way.
                    separatorPanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DisplaySeparatorLine"));
                    separatorPanel.Children.Add(new BoxView
                    {
                        BackgroundColor = Color.Gray,
                        HeightRequest = 1,
                        VerticalOptions = LayoutOptions.End
                    });
                    itemGrid.Children.Add(separatorPanel);

                    return itemGrid;
                }

                /// <summary>
                /// Makes a trigger for the Show or Hide button: while AdditionalQuestionsShown
                /// matches shownValue, IsVisible becomes isVisible. Otherwise the button falls back
                /// to its own IsVisible, which both buttons set to false. For example, Show gets
                /// ("false", true) and ("true", false), so it appears only in the "false" state.
                /// </summary>
                private static DataTrigger CreateAdditionalQuestionsTrigger(string shownValue, bool isVisible)
                {
                    var trigger = new DataTrigger(typeof(Button))
                    {
                        Binding = new Binding("AdditionalQuestionsShown"),
                        Value = shownValue
                    };
                    trigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = isVisible });
                    return trigger;
                }

                /// <summary>
                /// Adds a trigger that sets the view's ItemTemplate to the templateKey resource
                /// while the item's QuestionType equals questionType. The resource is fetched right
                /// away, so an unknown key throws while the row is being built, even if no item
                /// ever has that type.
                /// </summary>
                private void AddTemplateTrigger(DataTemplateView view, QuestionType questionType, string templateKey)
                {
                    var trigger = new DataTrigger(typeof(DataTemplateView))
                    {
                        Binding = new Binding("QuestionType"),
                        Value = questionType
                    };
                    trigger.Setters.Add(new Setter { Property = DataTemplateView.ItemTemplateProperty, Value = FindResource(templateKey) });
                    view.Triggers.Add(trigger);
                }

                /// <summary>
                /// Select variant: QuestionType and QuestionDisplayType must both match before the
                /// template applies. For example, Select with RadioButtons fires only the
                /// RadioButtonTemplate trigger, because the other two Select triggers need
                /// different display types.
                /// </summary>
                private void AddTemplateTrigger(DataTemplateView view, QuestionType questionType, QuestionDisplayType displayType, string templateKey)
                {
                    var trigger = new MultiTrigger(typeof(DataTemplateView));
                    trigger.Conditions.Add(new BindingCondition { Binding = new Binding("QuestionType"), Value = questionType });
                    trigger.Conditions.Add(new BindingCondition { Binding = new Binding("QuestionDisplayType"), Value = displayType });
                    trigger.Setters.Add(new Setter { Property = DataTemplateView.ItemTemplateProperty, Value = FindResource(templateKey) });
                    view.Triggers.Add(trigger);
                }

                /// <summary>
                /// Returns the first value found for key. It checks each VisualElement in
                /// parentValues in array order, then the current application's resources.
                /// </summary>
                private object FindResource(string key)
                {
                    object value;
                    if (parentValues != null)
                    {
                        foreach (var parent in parentValues)
                        {
                            // Entries that are not VisualElements, or that have no resource
                            // dictionary, are passed over rather than treated as errors.
                            var element = parent as VisualElement;
                            if (element != null && element.Resources != null && element.Resources.TryGetValue(key, out value))
                                return value;
                        }
                    }

                    if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                        return value;

                    // Reached when neither a parent nor the application has the key, which
                    // includes the case where Application.Current is null. The exception
                    // propagates out of LoadDataTemplate and stops the row from being built.
                    throw new KeyNotFoundException("StaticResource not found for key " + key);
                }
            }
        }
    }
}
