/*
 * Lists the app's menu destinations, numbered by declaration order from Home as 0 to About as 10.
 */
namespace Renvedor.MobileApplicationV3.Models
{
    public enum MenuItemType
    {
        Home,
        FindARenvedor,
        Map,
        Account,
        MyStuff,
        Rewards,
        Stays,
        Notification,
        Preferences,
        AppFeedback,
        About
    }
}
