/*
 * Carries an amenity and its new checkbox state to filter handlers.
 */
using System;
using Renvedor.Mobile.Models;

namespace Renvedor.Mobile.AL.Campground
{
    public class CampAmenityEventArgs : EventArgs
    {
        public Amenity Amenity { get; set; }
        public bool Checked { get; set; }
    }
}
