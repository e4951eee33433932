/*
 * Describes a savings partner's ID, two title lines, description, logo and URL.
 * ExclusiveSavingsPartners wraps a list of partners in a BaseResponse, so it also carries that
 * response's error fields, such as ErrorMessage.
 */
using System.Collections.Generic;
using Renvedor.MobileApplicationV3.Models.Rest;

namespace Renvedor.MobileApplicationV3.Models.Objects.ExclusiveSavings
{
    public class RenvedorPartner
    {
        public string ID { get; set; }
        public string Title1 { get; set; }
        public string Title2 { get; set; }
        public string Description { get; set; }
        public string Logo { get; set; }
        public string Url { get; set; }
    }

    public class ExclusiveSavingsPartners : BaseResponse
    {
        public List<RenvedorPartner> ExclusiveRENVEDORSavingsPartners { get; set; }
    }
}
