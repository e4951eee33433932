/*
 * Stores a signed-in user in SQLite with the ID of the current rewards account.
 */
using System.Collections.Generic;
using SQLite;

namespace Renvedor.MobileApplicationV3.Models
{
    public class User
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string UserID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
        public string DisplayName { get; set; }
        public string CurrentRewardsAccountID { get; set; }

        /// <summary>
        /// These two fields are left out of the table and filled at runtime; RenvedorApp.GetUser
        /// loads them from preferences.
        /// </summary>
        [Ignore]
        public VkrAccount CurrentRewardsAccount { get; set; }

        [Ignore]
        public List<VkrAccount> RewardsAccounts { get; set; }
    }
}
