/*
 * Builds the data template for one question group: a two-row grid with a bound title and score
 * text above a non-selectable ItemsStack of the group's questions, each drawn by a question item
 * template that is given this page.
 */
using TelviVo.CustomControls;
using TelviVo.DataModel;
using TelviVo.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
	public partial class QuestionAnswerListViewPage : ContentPage
	{
		private DataTemplate CreateQuestionGroupTemplate()
		{
			// The factory runs once per rendered group, so each group gets its own grid and labels
			// bound to its Title, ScoreDisplayText and Questions.
			return new DataTemplate(() =>
			{
				var grid = new Grid
				{
					RowSpacing = 10d,
					Padding = new Thickness(10d)
				};
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1d, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });

				var header = new StackLayout();
				Grid.SetRow(header, 0);
				Grid.SetColumn(header, 0);

				var titleLabel = new Label
				{
					HorizontalOptions = LayoutOptions.Start,
					FontSize = 20d,
					FontAttributes = FontAttributes.Bold,
					TextColor = Color.FromRgb(0, 133, 97)
				};
				titleLabel.SetBinding(Label.TextProperty, "Title");
				header.Children.Add(titleLabel);

				var scoreLabel = new Label
				{
					FontSize = 12d
				};
				scoreLabel.SetBinding(Label.TextProperty, "ScoreDisplayText");
				// Visibility reads the flag through questionGroupList's BindingContext rather than
				// the group item, so one setting shows or hides every group's score.
				scoreLabel.SetBinding(VisualElement.IsVisibleProperty,
					new Binding("BindingContext.LocalSurveyStore.ShowScoringQuestionGroup", source: questionGroupList));
				header.Children.Add(scoreLabel);

				grid.Children.Add(header);

				var questionList = new ItemsStack();
				// Row 1 is the star row, so the question list fills the height left under the
				// auto-sized header.
				Grid.SetRow(questionList, 0 + 1);
				Grid.SetColumn(questionList, 0);
				questionList.SetBinding(ItemsStack.ItemsSourceProperty, "Questions");
				questionList.SetValue(ItemsStack.DisableSelectionProperty, true);
				questionList.BackgroundColor = Color.Transparent;
				questionList.SetValue(ItemsStack.ItemTemplateProperty, new DataTemplate(new ItemTemplateScope.QuestionItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate));

				grid.Children.Add(questionList);

				return grid;
			});
		}
	}
}
