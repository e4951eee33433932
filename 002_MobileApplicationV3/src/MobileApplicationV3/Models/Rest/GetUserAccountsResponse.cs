/*
 * Lists account summaries, each holding an account ID and account number together with a user ID
 * and the primary contact's user ID, all as plain strings.
 */
using System.Collections.Generic;

namespace Renvedor.MobileApplicationV3.Models.Rest
{
    public class GetUserAccountsResponse : BaseResponse
    {
        public List<VkrAccountSummary> VkrAccounts { get; set; }
    }

    public class VkrAccountSummary {
        public string VkrAccountID { get; set; }
        public string VkrAccountNumber { get; set; }
        public string UserID { get; set; }
        public string PrimaryContactUserID { get; set; }
    }
}
