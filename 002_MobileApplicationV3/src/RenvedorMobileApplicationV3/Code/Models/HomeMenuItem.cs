/*
 * One home menu entry: its MenuItemType, title, icon code and automation ID.
 */
namespace Renvedor.MobileApplicationV3.Models
{
    public class HomeMenuItem
    {
        public MenuItemType Id { get; set; }
        public string Title { get; set; }
        public string IconCode { get; set; }
        public string AutomationID { get; set; }
    }
}
