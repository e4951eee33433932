/*
 * Extends the Google Maps control with campground lists, map state and callbacks. Each callback is
 * a public Action field that stays null until assigned, so check it before invoking. The
 * campground lists start empty.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms.GoogleMaps;

namespace Renvedor.MobileApplicationV3.Models.Objects.Maps
{
    public class CustomMap : Map
    {
        public List<Campground> Campgrounds { get; set; } = new List<Campground>();
        public List<Campground> VisibleCampgrounds { get; set; } = new List<Campground>();
        public List<Campground> InvisibleCampgrounds { get; set; } = new List<Campground>();
        /// <summary>
        /// InitialCampgroundID is 0 until set.
        /// </summary>
        public int InitialCampgroundID { get; set; }
        public Position CurrentUserMapCenterPosition { get; set; }
        public double SavedZoom { get; set; }
        public Pin SelectedPinLast { get; set; }
        public string WindowClosedName { get; set; }

        public Action<Pin> OnCardClicked;
        public Action OnFilterChanged;
        public Action<Campground> OnCampgroundClicked;
        public Action<Position> OnLocationChanged;
        public Action OnPinClicked;
        public Action OnInfoClosed;
        public Action OnMapLoaded;
    }
}
