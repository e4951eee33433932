/*
 * Exposes the exclusive savings partners as a plain list and hides the API wrapper's error object.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Renvedor.MobileApplicationV3.Models.Objects.ExclusiveSavings;
using Renvedor.MobileApplicationV3.Models.Rest;

namespace Renvedor.MobileApplicationV3.Models
{
    public class ExclusiveSavingsBLL
    {
        ExclusiveSavingsApiBLL exclusiveSavingsApiBLL;

        public ExclusiveSavingsBLL(DeviceProfile deviceProfile)
        {
            exclusiveSavingsApiBLL = new ExclusiveSavingsApiBLL(deviceProfile, null, null);
        }

        public async Task<List<RenvedorPartner>> GetExclusiveSavingsPartnersAsync()
        {
            // The auth token is read from app preferences before each request.
            var authToken = await RenvedorApp.Current.Preferences.AuthToken();
            var exclusiveRENVEDORPartners = await exclusiveSavingsApiBLL.GetExclusiveSavingsResponse(authToken);

            // Any failure yields an empty list, so callers cannot tell an error from having no
            // partners.
            if (exclusiveRENVEDORPartners?.Success == true)
                return exclusiveRENVEDORPartners.ExclusiveRENVEDORSavingsPartners;
            else
                return new List<RenvedorPartner>();
        }
    }
}
