/*
 * Builds a resource dictionary that merges in the entries of ModuleAttributeSearchInputTemplates,
 * then registers a boolean-inverting converter and four card data templates under string keys.
 * Each template starts as an empty DataTemplate whose LoadTemplate delegate points at a loader
 * object, so a card's content is built only when the template is inflated. Three loaders are also
 * given the template and this dictionary as parent values and root.
 */
using TelviVo.Styles;
using TelviVo.ViewModel.ValueConverters;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace TelviVo.Styles
{
	[XamlFilePath("TelviVo\\Styles\\DataTemplates\\CardTemplates.xaml")]
	public partial class CardTemplates : ResourceDictionary
	{
		public CardTemplates ()
		{
			InitializeComponent ();
		}

		private void InitializeComponent ()
		{
			MergedWith = typeof(ModuleAttributeSearchInputTemplates);
			Add("InvertBoolConverter", new InvertBoolenConverter());

			var searchCardTemplate = new DataTemplate();
			var searchCardLoader = new SearchCardTemplate { parentValues = new object[] { searchCardTemplate, this }, root = this };
			((IDataTemplate)searchCardTemplate).LoadTemplate = searchCardLoader.LoadDataTemplate;
			Add("SearchCardTemplate", searchCardTemplate);

			var favoritesCardTemplate = new DataTemplate();
			// Unlike the other three loaders, this one gets no parentValues or root.
			var favoritesCardLoader = new MyLocationsCardTemplate();
			((IDataTemplate)favoritesCardTemplate).LoadTemplate = favoritesCardLoader.LoadDataTemplate;
			Add("FavoritesCardTemplate", favoritesCardTemplate);

			var recentLocationsCardTemplate = new DataTemplate();
			var recentLocationsCardLoader = new RecentLocationsCardTemplate { parentValues = new object[] { recentLocationsCardTemplate, this }, root = this };
			((IDataTemplate)recentLocationsCardTemplate).LoadTemplate = recentLocationsCardLoader.LoadDataTemplate;
			Add("RecentLocationsCardTemplate", recentLocationsCardTemplate);

			var placesNearMeCardTemplate = new DataTemplate();
			var placesNearMeCardLoader = new PlacesNearMeCardTemplate { parentValues = new object[] { placesNearMeCardTemplate, this }, root = this };
			((IDataTemplate)placesNearMeCardTemplate).LoadTemplate = placesNearMeCardLoader.LoadDataTemplate;
			Add("PlacesNearMeCardTemplate", placesNearMeCardTemplate);
		}

		private sealed partial class SearchCardTemplate
		{
			/// <summary>
			/// Set in InitializeComponent to the DataTemplate being loaded, followed by the owning
			/// CardTemplates, in that order.
			/// </summary>
			internal object[] parentValues;
			internal CardTemplates root;

			public SearchCardTemplate ()
			{
			}
		}
	}
}
