/*
 * Copies ErrorMessage, AccountNumber and IsValid from a service account validation into a new
 * model VkrAccountValidation.
 */
using Renvedor.ObveTiaServices;
using Renvedor.Mobile.Helpers;

namespace Renvedor.Mobile.Models.Factories
{
    public class VkrAccountValidationFactory
    {

        public static VkrAccountValidation Construct(Renvedor.ObveTiaServices.VkrAccountValidation vServiceValidation) {
            
            VkrAccountValidation Validation = new VkrAccountValidation
            {
                ErrorMessage = vServiceValidation.ErrorMessage,
                AccountNumber = vServiceValidation.AccountNumber,
                IsValid = vServiceValidation.IsValid
            };
            return Validation;
        }
    }
}
