/*
 * Builds a search-input view whose inner template depends on the bound item's FieldType.
 * LoadDataTemplate wraps a DataTemplateView in a vertically padded StackLayout and gives it one
 * DataTrigger per field type. Each trigger swaps in an ItemTemplate looked up by resource key.
 * Lookup searches parentValues, then the application resources, so every key must resolve when the
 * template loads.
 */
namespace TelviVo.Styles
{
	using global::TelviVo.CustomControls;
	using global::TelviVo.DataModel.Enum;
	using global::System.Collections.Generic;
	using global::Xamarin.Forms;

	public partial class CardTemplates : global::Xamarin.Forms.ResourceDictionary
	{
		private sealed partial class TemplateFactories
		{
			internal sealed partial class SearchInputCardTemplate
			{
				/// <summary>
				/// Scopes searched in array order by FindResource; when null, only application
				/// resources are searched.
				/// </summary>
				internal object[] parentValues;
				internal CardTemplates root;

				internal object LoadDataTemplate()
				{
					DataTemplateView templateView = new DataTemplateView();
					// Types can share one input template: LongText reuses the text input and
					// Decimal the numeric one.
					AddFieldTypeTrigger(templateView, FieldType.Text, "SearchInputText");
					AddFieldTypeTrigger(templateView, FieldType.LongText, "SearchInputText");
					AddFieldTypeTrigger(templateView, FieldType.WholeNumber, "SearchInputNumeric");
					AddFieldTypeTrigger(templateView, FieldType.Decimal, "SearchInputNumeric");
					AddFieldTypeTrigger(templateView, FieldType.Date, "SearchInputDate");
					AddFieldTypeTrigger(templateView, FieldType.Time, "SearchInputTime");
					AddFieldTypeTrigger(templateView, FieldType.YesNo, "SearchInputYesNo");
					AddFieldTypeTrigger(templateView, FieldType.Select, "SearchInputValueList");
					AddFieldTypeTrigger(templateView, FieldType.UserGroup, "SearchInputValueList");

					StackLayout layout = new StackLayout();
					layout.Margin = new Thickness(0.0, 5.0, 0.0, 5.0);
					layout.Children.Add(templateView);
					return layout;
				}

				private void AddFieldTypeTrigger(DataTemplateView templateView, FieldType fieldType, string resourceKey)
				{
					// The trigger fires when the bound FieldType equals the given enum value;
					// types with no trigger get no setter applied.
					DataTrigger trigger = new DataTrigger(typeof(DataTemplateView));
					trigger.Binding = new Binding("FieldType");
					trigger.Value = fieldType;

					Setter setter = new Setter();
					setter.Property = DataTemplateView.ItemTemplateProperty;
					// The resource is resolved now, when the trigger is built, so a missing key
					// throws from LoadDataTemplate rather than later when the trigger fires.
					setter.Value = FindResource(resourceKey);

					trigger.Setters.Add(setter);
					templateView.Triggers.Add(trigger);
				}

				private object FindResource(string key)
				{
					object value;
					if (parentValues != null)
					{
						foreach (object parent in parentValues)
						{
							ResourceDictionary dictionary = parent as ResourceDictionary;
							// Each parent is tried as a dictionary, then as an element's
							// Resources; the first hit wins, so earlier parents shadow later ones
							// and the application.
							if (dictionary != null && dictionary.TryGetValue(key, out value))
							{
								return value;
							}

							VisualElement element = parent as VisualElement;
							if (element != null && element.Resources != null && element.Resources.TryGetValue(key, out value))
							{
								return value;
							}
						}
					}

					if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
					{
						return value;
					}

					throw new KeyNotFoundException("StaticResource not found for key " + key);
				}
			}
		}
	}
}
