/*
 * Wraps five GET endpoints of the content service. Each one builds a query URL from the inherited
 * base URL, the API key in AppSettings and the device ID, then uses XmlSerializer to turn the XML
 * body into a typed response. No method throws for failures it catches. A non-success status, a
 * WebException or any other exception produces a response object carrying an ErrorMessage, plus
 * the caught Exception in the two exception cases, so callers inspect the returned object instead
 * of catching. ContentBLL creates a fresh instance for each call and reduces these responses to
 * plain values.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Xml.Serialization;
using System.Threading.Tasks;
using Renvedor.MobileApplicationV3.Models.Rest;

namespace Renvedor.MobileApplicationV3.Models
{
    /// <summary>
    /// Relies on the _webClient, _baseUrl and _deviceProfile fields from BaseApiBLL; the
    /// constructor adds nothing of its own.
    /// </summary>
    public class ContentApiBLL : BaseApiBLL
    {
        public ContentApiBLL(DeviceProfile deviceProfile, IErrorLogger errorLogger, String baseUrl)
            : base(deviceProfile, errorLogger, baseUrl)
        {

        }

        /// <summary>
        /// Asks the service for its latest content revision. ContentBLL.GetCurrentRevision turns
        /// the result into a nullable number, so a failure here shows up there only as null.
        /// </summary>
        public async Task<GetCurrentRevisionResponse> GetCurrentRevision()
        {
            GetCurrentRevisionResponse returnVal = null;

            try
            {
                //We don't want to log in this function..It will be called so many times
                var request = string.Concat(_baseUrl, @"/GetCurrentRevision?sApiKey=", AppSettings.ApiKey, "&sMobileID=", _deviceProfile.DeviceID);

                var httpResponse = await _webClient.GetAsync(request);
                
                // The null-conditional check combined with `== true` sends both a null response
                // and any non-success status to the else branch, so only a success status reaches
                // the deserializer.
                if (httpResponse?.IsSuccessStatusCode == true)
                {
                    using (Stream stream = await httpResponse.Content.ReadAsStreamAsync())
                    {
                        // XmlSerializer reports malformed or unexpected XML as
                        // InvalidOperationException. That lands in the general catch below with
                        // the 'retrieve' message rather than the 'access' one.
                        XmlSerializer deserializer = new XmlSerializer(typeof(GetCurrentRevisionResponse));
                        returnVal = (GetCurrentRevisionResponse)deserializer.Deserialize(stream);
                    }
                }
                else
                {
                    // For a failed status only the message is set. Exception stays unset and the
                    // status code is not kept, so callers cannot tell which status came back.
                    returnVal = returnVal ?? new GetCurrentRevisionResponse();
                    returnVal.ErrorMessage = "There was an error while trying to access the data revision.";
                }
            }
            catch (WebException webException)
            {
                // WebException is caught before Exception, so transport errors get the 'access'
                // wording while everything else, deserialization failures included, gets
                // 'retrieve'.
                returnVal = returnVal ?? new GetCurrentRevisionResponse();
                returnVal.ErrorMessage = "There was an error while trying to access the data revision.";
                returnVal.Exception = webException;
            }
            catch (Exception ex)
            {
                returnVal = returnVal ?? new GetCurrentRevisionResponse();
                returnVal.ErrorMessage = "There was an error while trying to retrieve the data revision.";
                returnVal.Exception = ex;
            }

            return returnVal;
        }

        /// <summary>
        /// Looks up when a given revision was published. The number is appended with
        /// Convert.ToString, so revision 42 adds '&amp;lRevision=42' to the query.
        /// </summary>
        public async Task<GetRevisionDateResponse> GetRevisionDate(long revision)
        {
            GetRevisionDateResponse returnVal = null;

            try
            {
                //We don't want to log in this function..It will be called so many times
                var request = string.Concat(_baseUrl, @"/GetRevisionDate?sApiKey=", AppSettings.ApiKey, "&sMobileID=", _deviceProfile.DeviceID, "&lRevision=", Convert.ToString(revision));

                var httpResponse = await _webClient.GetAsync(request);

                if (httpResponse?.IsSuccessStatusCode == true)
                {
                    using (Stream stream = await httpResponse.Content.ReadAsStreamAsync())
                    {
                        XmlSerializer deserializer = new XmlSerializer(typeof(GetRevisionDateResponse));
                        returnVal = (GetRevisionDateResponse)deserializer.Deserialize(stream);
                    }
                }
                else
                {
                    returnVal = returnVal ?? new GetRevisionDateResponse();
                    returnVal.ErrorMessage = "There was an error while trying to access the revision date.";
                }
            }
            catch (WebException webException)
            {
                returnVal = returnVal ?? new GetRevisionDateResponse();
                returnVal.ErrorMessage = "There was an error while trying to access the revision date.";
                returnVal.Exception = webException;
            }
            catch (Exception ex)
            {
                returnVal = returnVal ?? new GetRevisionDateResponse();
                returnVal.ErrorMessage = "There was an error while trying to retrieve the revision date.";
                returnVal.Exception = ex;
            }

            return returnVal;
        }

        /// <summary>
        /// Fetches the content changes since currentRevision and asks for XML with sFormat=xml.
        /// ContentBLL.UpdateContent reaches this through GetContent(Int64) when the stored revision
        /// is above zero.
        /// </summary>
        public async Task<GetContentUpdateResponse> GetCampgroundContentUpdatesByRevision(long currentRevision)
        {
            GetContentUpdateResponse returnVal = null;

            try
            {
                //We don't want to log in this function..It will be called so many times
                var request = string.Concat(_baseUrl, @"/GetCampgroundContentUpdatesByRevision?sApiKey=", AppSettings.ApiKey, "&sMobileID=", _deviceProfile.DeviceID, "&lRevision=", Convert.ToString(currentRevision), "&sFormat=xml");

                var httpResponse = await _webClient.GetAsync(request);

                if (httpResponse?.IsSuccessStatusCode == true)
                {
                    using (Stream stream = await httpResponse.Content.ReadAsStreamAsync())
                    {
                        XmlSerializer deserializer = new XmlSerializer(typeof(GetContentUpdateResponse));
                        returnVal = (GetContentUpdateResponse)deserializer.Deserialize(stream);
                    }
                }
                else
                {
                    // The three content methods share the same generic messages, so ErrorMessage
                    // alone does not show which of them failed.
                    returnVal = returnVal ?? new GetContentUpdateResponse();
                    returnVal.ErrorMessage = "There was an error while trying to access the data.";
                }
            }
            catch (WebException webException)
            {
                returnVal = returnVal ?? new GetContentUpdateResponse();
                returnVal.ErrorMessage = "There was an error while trying to access the data.";
                returnVal.Exception = webException;
            }
            catch (Exception ex)
            {
                returnVal = returnVal ?? new GetContentUpdateResponse();
                returnVal.ErrorMessage = "There was an error while trying to retrieve the data.";
                returnVal.Exception = ex;
            }

            return returnVal;
        }

        /// <summary>
        /// Fetches the content for a single campground by ID. CampgroundContentSanityCheck calls it
        /// for each campground whose local XML file is absent.
        /// </summary>
        public async Task<GetContentUpdateResponse> GetCampgroundContent(Int32 campgroundId)
        {
            GetContentUpdateResponse returnVal = null;

            try
            {
                //We don't want to log in this function..It will be called so many times
                var request = string.Concat(_baseUrl, @"/GetCampgroundContent?sApiKey=", AppSettings.ApiKey, "&sMobileID=", _deviceProfile.DeviceID, "&iCampgroundID=", Convert.ToString(campgroundId), "&sFormat=xml");

                var httpResponse = await _webClient.GetAsync(request);

                if (httpResponse?.IsSuccessStatusCode == true)
                {
                    using (Stream stream = await httpResponse.Content.ReadAsStreamAsync())
                    {
                        XmlSerializer deserializer = new XmlSerializer(typeof(GetContentUpdateResponse));
                        returnVal = (GetContentUpdateResponse)deserializer.Deserialize(stream);
                    }
                }
                else
                {
                    returnVal = returnVal ?? new GetContentUpdateResponse();
                    returnVal.ErrorMessage = "There was an error while trying to access the data.";
                }
            }
            catch (WebException webException)
            {
                returnVal = returnVal ?? new GetContentUpdateResponse();
                returnVal.ErrorMessage = "There was an error while trying to access the data.";
                returnVal.Exception = webException;
            }
            catch (Exception ex)
            {
                returnVal = returnVal ?? new GetContentUpdateResponse();
                returnVal.ErrorMessage = "There was an error while trying to retrieve the data.";
                returnVal.Exception = ex;
            }

            return returnVal;
        }

        /// <summary>
        /// Fetches the whole content set with no revision filter. UpdateContent falls back to this
        /// when the stored revision is zero or less.
        /// </summary>
        public async Task<GetContentUpdateResponse> GetContent()
        {
            GetContentUpdateResponse returnVal = null;

            try
            {
                //We don't want to log in this function..It will be called so many times
                var request = string.Concat(_baseUrl, @"/GetContent?sApiKey=", AppSettings.ApiKey, "&sMobileID=", _deviceProfile.DeviceID, "&sFormat=xml");

                var httpResponse = await _webClient.GetAsync(request);

                if (httpResponse?.IsSuccessStatusCode == true)
                {
                    using (Stream stream = await httpResponse.Content.ReadAsStreamAsync())
                    {
                        XmlSerializer deserializer = new XmlSerializer(typeof(GetContentUpdateResponse));
                        returnVal = (GetContentUpdateResponse)deserializer.Deserialize(stream);
                    }
                }
                else
                {
                    returnVal = returnVal ?? new GetContentUpdateResponse();
                    returnVal.ErrorMessage = "There was an error while trying to access the data.";
                }
            }
            catch (WebException webException)
            {
                returnVal = returnVal ?? new GetContentUpdateResponse();
                returnVal.ErrorMessage = "There was an error while trying to access the data.";
                returnVal.Exception = webException;
            }
            catch (Exception ex)
            {
                returnVal = returnVal ?? new GetContentUpdateResponse();
                returnVal.ErrorMessage = "There was an error while trying to retrieve the data.";
                returnVal.Exception = ex;
            }

            return returnVal;
        }
    }
}
