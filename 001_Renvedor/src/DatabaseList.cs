using SQLite;

namespace Renvedor.Mobile.Models
{
    public class DatabaseList
    {
        public int seq { get; set; }
        public string name { get; set; }
        public string file { get; set; }
    }
}
