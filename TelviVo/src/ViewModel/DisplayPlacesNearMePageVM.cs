using TelviVo.DataAccess.Model;
using System.Collections.Generic;
using Xamarin.Forms.Maps;
using TelviVo.DataModel.Enum;
using System.Collections.ObjectModel;
using System.Linq;
using TelviVo.SQLiteAccess.Tables;

namespace TelviVo.ViewModel
{
    /// <summary>
    /// Modal map of nearby sites. It completes with the view model of the site whose pin is tapped.
    /// </summary>
    public class DisplayPlacesNearMePageVM : ModalViewModelBase<ModuleContentVM>
    {
        /// <summary>
        /// Used to convert a distance stored in feet into miles.
        /// </summary>
        private const double FEET_IN_MILE = 5280d;

        private List<ModuleContentVM> _placesNearMe;
        private ObservableCollection<Pin> _pins;
        private MapSpan _region;

        //Properties
        public ObservableCollection<Pin> Pins
        {
            get { return _pins; }
            set { _pins = value; NotifyPropertyChanged("Pins"); }
        }

        public MapSpan Region
        {
            get { return _region; }
            set { _region = value; NotifyPropertyChanged("Region"); }
        }

        /// <summary>
        ///  Constructor to display places near me on map view. Sets the Region to where pin renders and adds pins for each TASite with position.
        /// </summary>
        /// <param name="placesNearMe"></param>
        /// <param name="position"></param>
        public DisplayPlacesNearMePageVM(List<ModuleContentVM> placesNearMe, TelviVo.DataAccess.Model.Position position)
        {
            _placesNearMe = placesNearMe;
            // Centres the map on the user's position, with the configured distance as the radius.
            Region = MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(position.Latitude, position.Longitude), GetDistance());
            Pins = BuildPins();
        }

        /// <summary>
        /// Gets the user's configured unit of distance they want to display.
        /// </summary>
        /// <returns>Xamarin Maps Distance</returns>
        private Distance GetDistance()
        {
            Configuration configuration = SqlUoW.Configurations.GetConfigurationForUser();

            // Units outside the three named cases are treated as feet. For example, 2640 / 5280 =
            // 0.5 miles.
            switch ((UnitDistance)configuration.PlacesNearMeUnitOfDistance)
            {
                case UnitDistance.Meters:
                    return Distance.FromMeters(configuration.PlacesNearMeDistance);
                case UnitDistance.Kilometers:
                    return Distance.FromKilometers(configuration.PlacesNearMeDistance);
                case UnitDistance.Miles:
                    return Distance.FromMiles(configuration.PlacesNearMeDistance);
                default:
                    return Distance.FromMiles(configuration.PlacesNearMeDistance / FEET_IN_MILE);
            }
        }

        /// <summary>
        /// Builds a Observable Collection of Pin to bind the Map Pins property for every TASite with position.
        /// </summary>
        /// <returns>List of Pins</returns>
        private ObservableCollection<Pin> BuildPins()
        {
            ObservableCollection<Pin> pins = new ObservableCollection<Pin>();

            foreach (ModuleContentVM siteContentVM in _placesNearMe)
            {
                // Sites without a position get no pin but stay in _placesNearMe, so they can still
                // be matched by label.
                if (siteContentVM.ModuleAttributeContentPosition != null)
                {
                    Xamarin.Forms.Maps.Position siteMapPosition = new Xamarin.Forms.Maps.Position(siteContentVM.ModuleAttributeContentPosition.Latitude, siteContentVM.ModuleAttributeContentPosition.Longitude);
                    Pin sitePin = new Pin()
                                { Label = siteContentVM.PrimaryModuleAttributeContent.Value,
                                    Position = siteMapPosition, Type = PinType.Place
                                };

                    sitePin.Clicked += PinClicked;
                    pins.Add(sitePin);
                }
            }

            return pins;
        }

        /// <summary>
        /// Closes Modal and returns selected TASite content VM.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PinClicked(object sender, System.EventArgs e)
        {
            if (_taskCompletionSource == null)
                return;

            Pin pin = (Pin)sender;

            // Matches by label, so when labels repeat, the first site with that label is returned.
            // First throws if no site matches.
            ModuleContentVM siteContentVM = _placesNearMe.Where(x => x.PrimaryModuleAttributeContent.Value == pin.Label).First();

            ModalClosedCleanly = true;
            // The awaiting caller receives this site. Clearing the source afterwards means the
            // modal completes only once.
            _taskCompletionSource.SetResult(siteContentVM);
            _taskCompletionSource = null;
        }
    }
}
