/*
 * Shapes an XML geofence reply for XmlSerializer: the root carries an XML namespace, and the
 * result wraps a list of locations, each with an ID, latitude, longitude and radius.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Renvedor.MobileApplicationV3.Models.Rest.Response.Geofence
{
    [XmlRoot(Namespace = "http://api.renvedor.com/")]
    public class GetGeofenceLocationsResponse : BaseResponse
    {
        public GetGeofenceLocationsResult GetGeofenceLocationsResult { get; set; }
    }

    public class GetGeofenceLocationsResult
    {
        public List<GeofenceLocation> GeofenceResult { get; set; }
    }

    public class GeofenceLocation
    {
        public string UniqueId { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        public double Radius { get; set; }
    }
}
