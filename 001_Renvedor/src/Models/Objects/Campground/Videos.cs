/*
 * Serializable collection model holding a campground's list of Video items.
 */
using System.Collections.Generic;
using Renvedor.Mobile.Helpers;

namespace Renvedor.Mobile.Models.Objects.Campground
{
    [System.Serializable()]
    public class Videos : IModelCollection
    {
        public List<Video> VideoList;        
    }
}
