/*
 * Fetches one page of campground reviews from a SOAP service. It builds a GetReviewsPaged envelope
 * from the arguments, posts it, and deserializes each child of the GetReviewsPagedResult element
 * into a Review. Before a review joins the list, UpdateReviewIcon sets its SiteTypeIcon from its
 * site type category code. Failures are reported through ErrorMessage and Exception on the
 * returned ReviewResponse instead of being thrown.
 */
using System;
using System.Linq;
using System.Security;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Renvedor.MobileApplicationV3.Models.Rest;

namespace Renvedor.MobileApplicationV3.Models
{
    class ReviewsApiBLL : BaseApiBLL
    {
        public ReviewsApiBLL(DeviceProfile deviceProfile, IErrorLogger errorLogger, string baseUrl) : base(deviceProfile, errorLogger, baseUrl)
        {
        }

        public async Task<ReviewResponse> GetReviewDetailsPaged(string sCategory, int iCampgroundID, int iPageNumber, int iPageSize, string sSearch, string sSiteType, string sSortByType)
        {
            ReviewResponse returnVal = null;

           // String arguments pass through SecurityElement.Escape, so characters such as < or &
           // cannot break the XML. The integer arguments are inserted as they are.
           string requestBody = $@"<?xml version=""1.0"" encoding=""utf-8""?>
				<soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">
					<soap:Body>
						<GetReviewsPaged xmlns=""http://api.campsite.example/"">
							<sAppKey></sAppKey >
							<sAppID></sAppID >
							<iCampgroundID>{iCampgroundID}</iCampgroundID >
							<sCategory>{SecurityElement.Escape(sCategory)}</sCategory >
							<iPageNumber>{iPageNumber}</iPageNumber >
							<iPageSize>{iPageSize}</iPageSize >
							<sSearch>{SecurityElement.Escape(sSearch)}</sSearch >
							<sbtSortByType>{SecurityElement.Escape(sSortByType)}</sbtSortByType>
							<sSiteType>{SecurityElement.Escape(sSiteType)}</sSiteType >
						</GetReviewsPaged>
					</soap:Body>
				</soap:Envelope>";

            try
            {
                
                HttpContent content = new StringContent(requestBody, Encoding.UTF8, "text/xml");
                
                // The operation name is added to _baseUrl as a query string.
                var response = await _webClient.PostAsync(_baseUrl + "?op=GetReviewsPaged", content);

                if (response?.IsSuccessStatusCode == true)
                {
                    XDocument responseXmlDoc = XDocument.Parse(await response.Content.ReadAsStringAsync());
                     
                    string ns = "http://api.campsite.example/";

                    // Takes the first matching result element. If none exists, indexing the empty
                    // list throws, and the general catch below reports it.
                    var CampgroundObj = responseXmlDoc.Descendants(XName.Get("GetReviewsPagedResult", ns)).ToList()[0];

                    returnVal = new ReviewResponse();
                    returnVal.ReviewList = new List<Review>();

                    // Each child element of the result is read as one serialized Review. A result
                    // with no children yields an empty ReviewList, not a null one.
                    foreach (XElement campgroundXmlElement in CampgroundObj.Elements())
                    {
                        // Get each review using the XML serialization tools
                        XmlSerializer serializer = new XmlSerializer(typeof(Review));

                        // Add the deserialized class to the review list
                        var reviewObj=(Review)serializer.Deserialize(campgroundXmlElement.CreateReader());

                        // This runs after deserialization, so the icon follows the category code
                        // the service returned.
                        reviewObj = this.UpdateReviewIcon(reviewObj);

                        returnVal.ReviewList.Add(reviewObj);
                    }
                    
                    // Success returns from here, with no ErrorMessage set.
                    return returnVal;
                }
                else
                {
                    // On a non-success status returnVal is still null, so a new response carries
                    // only the error message.
                    if (returnVal == null) returnVal = new ReviewResponse();
                    returnVal.ErrorMessage = "There was an error while trying to access the search results.";
                }
            }
            catch (System.Net.WebException webEX)
            {
                // The WebException branch uses the "access" wording, while other exceptions use
                // "retrieve".
                if (returnVal == null) returnVal = new ReviewResponse();
                returnVal.ErrorMessage = "There was an error while trying to access the search results.";
                returnVal.Exception = webEX;
            }
            catch (Exception ex)
            {
                // If a later element fails to deserialize, for example the third one, returnVal
                // already holds the first two reviews. They stay in ReviewList alongside the
                // error.
                if (returnVal == null) returnVal = new ReviewResponse();
                returnVal.ErrorMessage = "There was an error while trying to retrieve the search results.";
                returnVal.Exception = ex;
            }
            return returnVal;

        }

        /// <summary>
        /// Changes the given review in place and returns the same instance. Matching is exact and
        /// case-sensitive, so a lowercase "t" or a null code falls through to the generic icon.
        /// </summary>
        private Review UpdateReviewIcon(Review review)
        {
            // The iOS, and Android fonts both have unique, matching, icons, for each code.
            if (review.SiteTypeCategoryCode == "R")
            {
                review.SiteTypeIcon = "\uF7BE";
            }
            else if (review.SiteTypeCategoryCode == "K")
            {
                review.SiteTypeIcon = "\uF80A"; // Car
            }
            else if (review.SiteTypeCategoryCode == "T")
            {
                review.SiteTypeIcon = "\uF6BB"; // Tent
            }
            else
            {
                // Any code other than R, K or T ends up here.
                review.SiteTypeIcon = "\uF6BA"; // Generic
            }

            return review;
        }
    }
}
