/*
 * Downloads the exclusive savings partner list as XML and maps each ExclusiveSaving element to a
 * partner object through ExclusiveSavingsFactory. It never throws for failures it catches.
 * Problems come back on the returned ExclusiveSavingsPartners as an ErrorMessage, plus the
 * Exception when one was thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Linq;
using Renvedor.MobileApplicationV3.Models.Factories;
using Renvedor.MobileApplicationV3.Models.Objects.ExclusiveSavings;
using Renvedor.MobileApplicationV3.Models.Rest;

namespace Renvedor.MobileApplicationV3.Models
{
    public class ExclusiveSavingsApiBLL : BaseApiBLL
    {
        public ExclusiveSavingsApiBLL(DeviceProfile deviceProfile, IErrorLogger errorLogger, String baseUrl)
            : base(deviceProfile, errorLogger, baseUrl)
        {

        }

        /// <summary>
        /// The request goes to AppSettings.ExclusiveSavingsUrl rather than the base URL, which is
        /// why an instance built with a null base URL still works here.
        /// </summary>
        public async Task<ExclusiveSavingsPartners> GetExclusiveSavingsResponse(string authToken)
        {
            // Created up front, so the method always returns a non-null object.
            var exclusiveRENVEDORPartners = new ExclusiveSavingsPartners();

            try
            {
                var webAddress = AppSettings.ExclusiveSavingsUrl;

                // ConfigureAwait(false) lets the rest of the method continue off the caller's
                // context.
                var httpResponse = await _webClient.GetAsync(webAddress).ConfigureAwait(false);

                if (httpResponse?.IsSuccessStatusCode == true)
                {
                    var response = await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
                    var xmlDoc = XDocument.Parse(response);

                    // The root's namespace is reused for every lookup, because elements in a
                    // default XML namespace are not found by their bare names.
                    XNamespace ns = xmlDoc.Root.Name.Namespace;

                    // If the root is not ArrayOfExclusiveSaving, Element returns null and the
                    // chained Elements call throws. The general catch then reports it with the
                    // 'access' message.
                    var partnerElements = xmlDoc.Element(ns + "ArrayOfExclusiveSaving").Elements(ns + "ExclusiveSaving");

                    // An empty list is reported as a parse error, so a feed with no partners looks
                    // the same to callers as one that failed.
                    if (partnerElements.Any())
                    {
                        var exclusiveRENVEDORSavingsPartners = new List<RenvedorPartner>();
                        var exclusiveSavingsFactory = new ExclusiveSavingsFactory();
                        foreach (var member in partnerElements)
                        {
                            var renvedorPartner = exclusiveSavingsFactory.Construct(member, ns);
                            exclusiveRENVEDORSavingsPartners.Add(renvedorPartner);
                        }

                        exclusiveRENVEDORPartners.ExclusiveRENVEDORSavingsPartners = exclusiveRENVEDORSavingsPartners;
                    }
                    else
                    {
                        exclusiveRENVEDORPartners = exclusiveRENVEDORPartners ?? new ExclusiveSavingsPartners();
                        exclusiveRENVEDORPartners.ErrorMessage = "There was an error while trying to parse the exclusive savings information.";
                    }
                }
                else
                {
                    exclusiveRENVEDORPartners = exclusiveRENVEDORPartners ?? new ExclusiveSavingsPartners();
                    exclusiveRENVEDORPartners.ErrorMessage = "There was an error while trying to access the exclusive savings information.";
                }
            }
            catch (WebException webException)
            {
                exclusiveRENVEDORPartners = exclusiveRENVEDORPartners ?? new ExclusiveSavingsPartners();
                exclusiveRENVEDORPartners.ErrorMessage = "There was an error while trying to access the exclusive savings information.";
                exclusiveRENVEDORPartners.Exception = webException;
            }
            catch (Exception ex)
            {
                exclusiveRENVEDORPartners = exclusiveRENVEDORPartners ?? new ExclusiveSavingsPartners();
                exclusiveRENVEDORPartners.ErrorMessage = "There was an error while trying to access the exclusive savings information.";
                exclusiveRENVEDORPartners.Exception = ex;
            }

            return exclusiveRENVEDORPartners;
        }
    }
}
