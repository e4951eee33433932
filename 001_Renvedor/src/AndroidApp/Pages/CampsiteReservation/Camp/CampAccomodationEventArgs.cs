/*
 * Carries a site type and its new checkbox state to filter handlers.
 */
using System;
using Renvedor.Mobile.Models;

namespace Renvedor.Mobile.AL.Campground
{
    public class CampAccomodationEventArgs : EventArgs
    {
        public Accomodation Accomodation { get; set; }
        public bool Checked { get; set; }
    }
}
