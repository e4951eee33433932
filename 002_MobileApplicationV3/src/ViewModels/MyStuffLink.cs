/*
 * Plain data for one link entry on the My Stuff screen, without change notifications.
 */
namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class MyStuffLink
    {
        public int ID{ get; set; }
        public string LinkSubTitle { get; set; }
        public string LinkTitle { get; set; }
        public string Icon { get; set; }
    }
}
