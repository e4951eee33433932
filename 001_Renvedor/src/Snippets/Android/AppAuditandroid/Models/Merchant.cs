using System.Collections.Generic;

namespace Renvedor.Mobile.Models
{
    public class Merchants
    {
        public int TotalCount { get; set; }

        public string ErrorMessage { get; set; }

        public List<Merchant> MerchantList { get; set; }
    }
}
