/*
 * Sends a device location to the server and turns the result into text for the map screen.
 * SendActivityReponse adds an activity id to the base response. LocationDTO holds the reading that
 * MapViewModel passes on unchanged.
 */
namespace Chronos
{
    #region dtos
    public class SendActivityReponse : BaseResponse
    {
        public int ActivityID { get; set; }
    }
    #endregion
    public class LocationDTO
    {
        public string TimeStamp { get; set; }
        public string Note { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Accuracy { get; set; }
        public string Altitude { get; set; }
        public string AltitudeAccuracy { get; set; }
        public double Speed { get; set; }
        public string Heading { get; set; }
    }
    public class MapViewModel : BaseViewModel
    {
        private ISyncService _syncService;
        public MapViewModel(IGeneralService service, ISyncService syncService) : base()
        {
            _service = service;
            _syncService = syncService;
            Keys = "'map','send_location','location_has_been_sent','location_unknown','sync_error'";
            FillStrings();
        }

        /// <summary>
        /// Whenever any response came back, this returns its Error text, whatever that contains.
        /// Only a null result gives the localized 'sync_error' text.
        /// </summary>
        public string SendLocation(LocationDTO loc)
        {
            var response = _syncService.SendLocation(loc);
            if (response != null)
            {
                return response.Error;
            }
            return Loc("sync_error");
        }
    }
}
