using System.Text.RegularExpressions;

namespace Renvedor.MobileApplicationV3.Helpers
{
    public static class EntryHelper
    {
        public static bool IsEmailAddressValid(string emailAddress)
        {
            return !string.IsNullOrWhiteSpace(emailAddress) && Regex.IsMatch(emailAddress, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }
    }
}
