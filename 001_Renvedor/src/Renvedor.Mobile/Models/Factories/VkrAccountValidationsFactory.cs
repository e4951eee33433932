/*
 * Converts a service validation result and its account list into the model type. It copies the
 * top-level flags, then converts each account with VkrAccountValidationFactory, keeping the
 * original order. A null Accounts collection throws when the loop starts.
 */
using Renvedor.ObveTiaServices;
using Renvedor.Mobile.Helpers;
using System.Collections.Generic;

namespace Renvedor.Mobile.Models.Factories
{
    public class VkrAccountValidationsFactory
    {

        public static VkrAccountValidations Construct(Renvedor.ObveTiaServices.VkrAccountValidations vServiceValidations) {

            VkrAccountValidations Validations = new VkrAccountValidations();
            Validations.IsValid = vServiceValidations.IsValid;
            Validations.ErrorMessage = vServiceValidations.ErrorMessage;
            // A fresh list is created here, so the model never shares the service object's
            // collection.
            Validations.Accounts = new List<VkrAccountValidation>();
            foreach (Renvedor.ObveTiaServices.VkrAccountValidation v in vServiceValidations.Accounts)
            {
                VkrAccountValidation validation = new VkrAccountValidation();
                validation = VkrAccountValidationFactory.Construct(v);
                Validations.Accounts.Add(validation);
            }
            return Validations;
        }

    }
}
