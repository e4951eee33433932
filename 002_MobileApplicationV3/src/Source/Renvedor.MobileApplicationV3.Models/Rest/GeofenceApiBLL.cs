/*
 * Sends a SOAP request for geofence locations near a coordinate and turns the reply into a
 * GetGeofenceLocationsResponse. It builds the envelope as a string and posts it through the HTTP
 * client and base URL inherited from BaseApiBLL. It then pulls the response element out of the
 * SOAP body and deserializes it. Failures are not thrown to the caller: a non-success status or a
 * caught exception yields a response object carrying an error message, plus the exception where
 * one was caught.
 */
using Renvedor.MobileApplicationV3.Models.Rest;
using Renvedor.MobileApplicationV3.Models.Rest.Response.Geofence;
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Renvedor.MobileApplicationV3.Models
{
    public class GeofenceApiBLL : BaseApiBLL
    {
        /// <summary>
        /// The member name is sent as text in the request, so renaming a member changes what the
        /// service receives.
        /// </summary>
        public enum GeofenceType
        {
            All,
            Campground,
            POI
        }

        public GeofenceApiBLL(DeviceProfile deviceProfile, IErrorLogger errorLogger, string baseUrl) : base(deviceProfile, errorLogger, baseUrl)
        {

        }

        public async Task<GetGeofenceLocationsResponse> GetGeofenceLocations(GeofenceType geofenceType, double latitude, double longitude, int? listSize)
        {
            GetGeofenceLocationsResponse returnVal = null;
            // Coordinates use the invariant culture so the decimal separator is always a dot, and
            // a null listSize interpolates to an empty element.
            string soapXmlString = $@"<?xml version=""1.0"" encoding=""utf-8""?>
			<soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">
			  <soap:Body>
				<GetGeofenceLocations xmlns=""http://api.renvedor.com/"">
				  <sApiKey>{AppSettings.ApiKey}</sApiKey>
				  <sGeofenceType>{geofenceType.ToString()}</sGeofenceType>
				  <dLatitude>{latitude.ToString(CultureInfo.InvariantCulture)}</dLatitude>
				  <dLongitude>{longitude.ToString(CultureInfo.InvariantCulture)}</dLongitude>
				  <iListSize>{listSize}</iListSize>
				</GetGeofenceLocations>
			  </soap:Body>
			</soap:Envelope>";

            try
            {
                var httpContent = new StringContent(soapXmlString, Encoding.UTF8, "text/xml");

                var responseMessage = await _webClient.PostAsync($"{_baseUrl}?op=Search", httpContent);

                if (responseMessage?.IsSuccessStatusCode == true)
                {
                    var doc = XDocument.Parse(await responseMessage.Content.ReadAsStringAsync());

                    string dns = @"http://api.renvedor.com/";

                    // If the element is absent, indexing the empty list throws, and the general
                    // catch turns that into the retrieve error.
                    var soapMessage = doc.Descendants(XName.Get("GetGeofenceLocationsResponse", dns))?.ToList()?[0];

                    var serializer = new XmlSerializer(typeof(GetGeofenceLocationsResponse));

                    // CreateReader starts the serializer at the response element, so the class's
                    // XML mapping must match that element's name and namespace.
                    returnVal = (GetGeofenceLocationsResponse)serializer.Deserialize(soapMessage.CreateReader());
                }
                else
                {
                    returnVal = returnVal ?? new GetGeofenceLocationsResponse();
                    returnVal.ErrorMessage = "There was an error while trying to access the geofence locations.";
                }
            }
			catch (WebException wex)
			{
                returnVal = returnVal ?? new GetGeofenceLocationsResponse();
				returnVal.ErrorMessage = "There was an error while trying to access the geofence locations.";
                returnVal.Exception = wex;
			}
			catch (Exception e)
			{
                returnVal = returnVal ?? new GetGeofenceLocationsResponse();
				returnVal.ErrorMessage = "There was an error while trying to retrieve the geofence locations.";
                returnVal.Exception = e;
			}

            return returnVal;
		}
	}
}
