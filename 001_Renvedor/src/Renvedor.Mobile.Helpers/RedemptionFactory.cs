/*
 * Maps a service-layer Redemption onto the app's model Redemption. Each member is copied only if a
 * public property or field of that name is found on the service type; otherwise a default is used:
 * false for Status and an empty string for the text members.
 */
using Renvedor.Mobile.Models;
using Renvedor.Mobile.Helpers;
using Renvedor.ObveTiaServices;

namespace Renvedor.Mobile.Models.Factories
{
    public class RedemptionFactory
    {
        public static Redemption Construct(Renvedor.ObveTiaServices.Redemption sasRedemption)
        {
            return new Redemption
                       {
                           Status = (typeof(Renvedor.ObveTiaServices.Redemption).HasPropertyOrField("Status") || typeof(Renvedor.ObveTiaServices.Redemption).HasField("Status")) ? (bool)sasRedemption.Status : false,
                           ErrorMessage = (typeof(Renvedor.ObveTiaServices.Redemption).HasPropertyOrField("ErrorMessage") || typeof(Renvedor.ObveTiaServices.Redemption).HasField("ErrorMessage")) ? sasRedemption.ErrorMessage : string.Empty,
                           MemberID = (typeof(Renvedor.ObveTiaServices.Redemption).HasPropertyOrField("MemberID")) ? sasRedemption.MemberID : string.Empty,
                           Message = (typeof(Renvedor.ObveTiaServices.Redemption).HasPropertyOrField("Message")) ? sasRedemption.Message : string.Empty,
                           FirstName = (typeof(Renvedor.ObveTiaServices.Redemption).HasPropertyOrField("FirstName")) ? sasRedemption.FirstName : string.Empty,
                           LastName = (typeof(Renvedor.ObveTiaServices.Redemption).HasPropertyOrField("LastName")) ? sasRedemption.LastName : string.Empty
                       };
        }
    }
}
