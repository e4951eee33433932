/*
 * Holds the outcome of checking account numbers: one result per account, and a wrapper with an
 * overall flag, a message and the per-account list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Renvedor.Mobile.Models
{
    public class VkrAccountValidation
    {
        public string AccountNumber { get; set; }

        public string ErrorMessage { get; set; }

        public bool IsValid { get; set; }
    }
    public class VkrAccountValidations {

        public string ErrorMessage { get; set; }

        public bool IsValid { get; set; }

        public List<VkrAccountValidation> Accounts { get; set; }
    }
}
