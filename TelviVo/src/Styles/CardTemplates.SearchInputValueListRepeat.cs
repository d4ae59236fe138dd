using TelviVo.CustomControls;
using TelviVo.DataModel.Enum;
using Xamarin.Forms;

namespace TelviVo.Styles
{
	public partial class CardTemplates
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public CardTemplates()
		{
			InitializeComponent();
		}

		/// <summary>
		/// This section defined the datatemplate used in the SearchCardTemplate
		/// </summary>
		/// <returns>
		///  DataTemplate showing the search input value list when the field type is a value list
		/// </returns>
		internal DataTemplate CreateSearchInputValueListTemplate()
		{
			// Runs once per item, so each row gets its own view and trigger.
			return new DataTemplate(() =>
			{
				var fieldTemplateView = new DataTemplateView();

				// The item template applies only while the bound FieldType equals ValueList.
				var valueListTrigger = new DataTrigger(typeof(DataTemplateView))
				{
					Binding = new Binding("FieldType"),
					Value = FieldType.ValueList
				};

				object itemTemplate;
				// Looks in this dictionary first, then in the application resources; if neither
				// has the key, the setter gets null.
				if (!TryGetValue("SearchInputValueList", out itemTemplate) && Application.Current != null)
				{
					Application.Current.Resources.TryGetValue("SearchInputValueList", out itemTemplate);
				}

				valueListTrigger.Setters.Add(new Setter
				{
					Property = DataTemplateView.ItemTemplateProperty,
					Value = itemTemplate
				});
				fieldTemplateView.Triggers.Add(valueListTrigger);

				var layout = new StackLayout
				{
					Margin = new Thickness(0, 5, 0, 5)
				};
				layout.Children.Add(fieldTemplateView);
				return layout;
			});
		}
	}
}
