/*
 * Builds the user view model from a stored user plus a separately supplied profile image string.
 * The user counts as logged in exactly when UserID holds non-whitespace text, and the remaining
 * fields are copied across unchanged.
 */
using System;
using Renvedor.MobileApplicationV3.ViewModels;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    public class UserViewModelFactory
    {
        public static UserViewModel Construct(Models.User user, string appProfileImage)
        {
            return new UserViewModel
            {
                ID = user.ID,
                UserID = user.UserID,
                IsLoggedIn = !String.IsNullOrWhiteSpace(user.UserID),
                FirstName = user.FirstName,
                LastName = user.LastName,
                EmailAddress = user.EmailAddress,
                DisplayName = user.DisplayName,
                ProfilePhoto = appProfileImage,
                CurrentRewardsAccount = user.CurrentRewardsAccount,
                RewardsAccounts = user.RewardsAccounts
            };
        }
    }
}
