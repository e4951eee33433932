/*
 * Turns a campground's amenity data into the forms the app uses: a display list of amenity view
 * models, a set of plain amenity names, and an Amenities object decoded from a packed integer flag
 * value. The three decoding overloads take that number as an int, as the trimmed text of an
 * "amenities" child element, or as a string. Each one walks Campground.AmenityFlags in a fixed
 * order, subtracting each flag value that still fits and setting the matching property. The
 * display and name methods read those properties back through Convert.ToBoolean, so a decoded
 * Amenities can be passed straight into either one. All methods are static and share no state
 * between calls.
 */
using Renvedor.MobileApplicationV3.ViewModels;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Renvedor.MobileApplicationV3.Models.Factories.Campgrounds
{
    /// <summary>
    /// Every member is static, so callers use it without creating an instance.
    /// </summary>
    public class AmenitiesFactory
    {

        /// <summary>
        /// Builds the amenity rows in the order of the checks below, so reordering the checks
        /// reorders what the user sees. Each property is tested with Convert.ToBoolean; for a
        /// numeric value any nonzero counts as present, so an Amenities with nothing set yields an
        /// empty list. For the charge-aware amenities the label gets a "($)" suffix only when the
        /// value equals AMENITY_CHARGE, and any other present value shows the plain label.
        /// </summary>
        public static List<AmenityViewModel> ConstructAmenities(Amenities amenities)
        {
            var amenityList = new List<AmenityViewModel>();
            if (Convert.ToBoolean(amenities.MaxAmp))
            {
                // Each row comes from AmenityViewModelFactory.Construct with a label, an optional
                // detail text and an icon resource name; here the MaxAmp value itself becomes the
                // detail text via ToString, and a zero value hides the row.
                amenityList.Add(AmenityViewModelFactory.Construct("Max Amp", amenities.MaxAmp.ToString(),"icon_maxamp"));
            }
            if (Convert.ToBoolean(amenities.MaxLength))
            {
                // The detail text is the length followed by a single apostrophe, so a value of 40
                // shows as 40'.
                amenityList.Add(AmenityViewModelFactory.Construct("Max Length", amenities.MaxLength.ToString()+"\'","icon_maxlength"));
            }
            if (Convert.ToBoolean(amenities.WirelessInternet))
            {
                // Rows from here on pass null as detail text and carry any charge note in the
                // label instead; with a non-charge value the suffix is empty and the label keeps
                // its trailing space.
                amenityList.Add(AmenityViewModelFactory.Construct("Wi-Fi " + (amenities.WirelessInternet == Models.Amenities.AMENITY_CHARGE ? "($)" : ""), null, "icon_wirelessinternet"));
            }
            if (Convert.ToBoolean(amenities.CableTv)) {
                amenityList.Add(AmenityViewModelFactory.Construct("Cable TV " + (amenities.CableTv == Models.Amenities.AMENITY_CHARGE ? "($)" : ""),null,"icon_cabletv"));
            }
            if (Convert.ToBoolean(amenities.Pool)) {
                // Pool is tested only for presence; the label then carries either the year-round
                // note or the open and close dates in "M/d" form, month and day without leading
                // zeros or a year. The two dates are read only when PoolOpenAllYear is false.
                amenityList.Add(AmenityViewModelFactory.Construct("Pool "+(amenities.PoolOpenAllYear ? "(Open Year-Round)" : "(" + amenities.PoolOpenDate.ToString("M/d") + " - " + amenities.PoolCloseDate.ToString("M/d") +")"), null, "icon_pool"));
            }
            if (Convert.ToBoolean(amenities.HotTubSauna)) {
                amenityList.Add(AmenityViewModelFactory.Construct("Hot Tub / Sauna " + (amenities.HotTubSauna == Models.Amenities.AMENITY_CHARGE ? "($)" : ""),null,"icon_hottubsauna"));
            }
            if (Convert.ToBoolean(amenities.SnackbarFood)) {
                amenityList.Add(AmenityViewModelFactory.Construct("Snack Bar " + (amenities.SnackbarFood == Models.Amenities.AMENITY_CHARGE ? "($)" : ""), null, "icon_snackbar"));
            }
            if (Convert.ToBoolean(amenities.LpGas)) {
                amenityList.Add(AmenityViewModelFactory.Construct("Propane " + (amenities.LpGas == Models.Amenities.AMENITY_CHARGE ? "($)" : ""),null,"icon_lpgas"));
            }
            if (Convert.ToBoolean(amenities.KampingKitchen)) {
                // Kamping Kitchen, Pavilion and the dog park row take no charge suffix; the
                // decoders below assign these properties true rather than AMENITY_YES.
                amenityList.Add(AmenityViewModelFactory.Construct("Kamping Kitchen", null, "icon_kitchen"));
            }
            if (Convert.ToBoolean(amenities.Fishing)) {
                amenityList.Add(AmenityViewModelFactory.Construct("Fishing "+ (amenities.Fishing == Models.Amenities.AMENITY_CHARGE ? "($)" : ""),null,"icon_fishing"));
            }
            if (Convert.ToBoolean(amenities.MiniGolf)) {
                amenityList.Add(AmenityViewModelFactory.Construct("Mini Golf " + (amenities.MiniGolf == Models.Amenities.AMENITY_CHARGE ? "($)" : ""),null,"icon_minigolf"));
            }
            if (Convert.ToBoolean(amenities.Firewood))
            {
                amenityList.Add(AmenityViewModelFactory.Construct("Firewood " + (amenities.Firewood == Models.Amenities.AMENITY_CHARGE ? "($)" : ""), null, "icon_firewood"));
            }
            if (Convert.ToBoolean(amenities.Pavilion)) {
                amenityList.Add(AmenityViewModelFactory.Construct("Pavilion", null, "icon_pavilion"));
            }
            if (Convert.ToBoolean(amenities.BicycleRentals)) {
                amenityList.Add(AmenityViewModelFactory.Construct("Bike Rentals " + (amenities.BicycleRentals == Models.Amenities.AMENITY_CHARGE ? "($)" : ""),null,"icon_bicyclerentals"));
            }
            if (Convert.ToBoolean(amenities.ToursShuttle))
            {
                amenityList.Add(AmenityViewModelFactory.Construct("Tour Shuttle "+(amenities.ToursShuttle == Models.Amenities.AMENITY_CHARGE ? "($)" : ""),null,"icon_shuttle"));
            }
            if (Convert.ToBoolean(amenities.DogPark)) {
                // DogPark is shown under this label, while ConvertAmenitiesToHash names the same
                // property "Dogpark".
                amenityList.Add(AmenityViewModelFactory.Construct("KampK9®",null,"icon_dogpark"));
            }
            return amenityList;
        }

        /// <summary>
        /// Collects a plain name for each present amenity, with no charge note or value detail. The
        /// names differ from the display labels above ("Bicycle Rentals" and "Bike Rentals",
        /// "Dogpark" and "KampK9®", "Snack Bar/Food Service" and "Snack Bar"), so any code
        /// comparing against this set must use these exact strings. It also covers ElectricTent,
        /// EntranceGate, RvRental and Telephone, which have no display row.
        /// </summary>
        public static HashSet<string> ConvertAmenitiesToHash(Amenities amenities)
        {
            // Every name added below is distinct, so the set holds one entry per present amenity;
            // enumeration order of a HashSet is not the insertion order, so callers should not
            // rely on it.
            var amenityList = new HashSet<string>();
            if (Convert.ToBoolean(amenities.BicycleRentals))
            {
                amenityList.Add("Bicycle Rentals");
            }
            if (Convert.ToBoolean(amenities.CableTv)) {
                amenityList.Add("Cable TV");
            }
            if (Convert.ToBoolean(amenities.DogPark)) {
                amenityList.Add("Dogpark");
            }
            if (Convert.ToBoolean(amenities.ElectricTent)) {
                amenityList.Add("Electric Tent");
            }
            if (Convert.ToBoolean(amenities.EntranceGate)) {
                amenityList.Add("Entrance Gate");
            }
            if (Convert.ToBoolean(amenities.Firewood)) {
                amenityList.Add("Firewood");
            }
            if (Convert.ToBoolean(amenities.Fishing)) {
                amenityList.Add("Fishing");
            }
            if (Convert.ToBoolean(amenities.HotTubSauna)) {
                amenityList.Add("Hot Tubs/Sauna");
            }
            if (Convert.ToBoolean(amenities.KampingKitchen))
            {
                amenityList.Add("Kamping Kitchen");
            }
            if (Convert.ToBoolean(amenities.LpGas)) {
                amenityList.Add("Propane");
            }
            // MaxAmp and MaxLength enter only as names here; their values are dropped.
            if (Convert.ToBoolean(amenities.MaxAmp))
            {
                amenityList.Add("Max Amp");
            }
            if (Convert.ToBoolean(amenities.MaxLength))
            {
                amenityList.Add("Max Length");
            }
            if (Convert.ToBoolean(amenities.MiniGolf)) {
                amenityList.Add("Mini Golf");
            }
            if (Convert.ToBoolean(amenities.Pavilion))
            {
                amenityList.Add("Pavilion");
            }
            if (Convert.ToBoolean(amenities.Pool)) {
                amenityList.Add("Pool");
            }
            if (Convert.ToBoolean(amenities.RvRental)) {
                amenityList.Add("RV Rental");
            }
            if (Convert.ToBoolean(amenities.SnackbarFood)) {
                amenityList.Add("Snack Bar/Food Service");
            }
            if (Convert.ToBoolean(amenities.Telephone)) {
                amenityList.Add("Telephone");
            }
            if (Convert.ToBoolean(amenities.ToursShuttle)) {
                amenityList.Add("Tours Shuttle");
            }
            if (Convert.ToBoolean(amenities.WirelessInternet)) {
                amenityList.Add("Wi-Fi");
            }
            return amenityList;
        }

        /// <summary>
        /// Decodes a packed amenity integer by repeated subtraction instead of bitwise tests. A
        /// check subtracts a flag when the remainder can hold it, which matches a bit test only if
        /// each flag is larger than the sum of all flags checked after it, so the sequence must run
        /// from the highest value to the lowest. Example, if CableTv were 4, Fishing 2 and Pool 1:
        /// input 5 passes CableTv leaving 1, fails Fishing, then passes Pool leaving 0, giving
        /// CableTv and Pool.
        /// </summary>
        public static Amenities ConstructAmenities(int amenityInt)
        {
            // Properties that match nothing keep what the Amenities constructor gives them; with
            // positive flag values, zero or a negative input matches no check and returns that
            // default object.
            Amenities amenity = new Amenities();
            // Dogpark is checked first in this overload; moving any check out of its place in the
            // sequence changes which flags a given number decodes to.
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.Dogpark) >=0) {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.Dogpark);
                // DogPark, Pavilion, KampingKitchen and Pool are assigned true, while the rest are
                // assigned AMENITY_YES, so no decoded amenity ever reads as charged.
                amenity.DogPark = true;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.ToursShuttle) >=0) {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.ToursShuttle);
                amenity.ToursShuttle = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.Pavilion) >=0) {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.Pavilion);
                amenity.Pavilion = true;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.Firewood) >=0) {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.Firewood);
                amenity.Firewood = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.LpGas) >=0) {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.LpGas);
                amenity.LpGas = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.WirelessInternet) >=0) {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.WirelessInternet);
                amenity.WirelessInternet = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.SnackbarFood) >=0) {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.SnackbarFood);
                amenity.SnackbarFood = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.HotTubSauna) >=0) {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.HotTubSauna);
                amenity.HotTubSauna = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.BicycleRentals) >=0) {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.BicycleRentals);
                amenity.BicycleRentals = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.KampingKitchen) >=0) {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.KampingKitchen);
                amenity.KampingKitchen = true;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.MiniGolf) >=0) {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.MiniGolf);
                amenity.MiniGolf = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.CableTv) >=0) {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.CableTv);
                amenity.CableTv = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.Fishing) >=0) {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.Fishing);
                amenity.Fishing = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.Pool) >=0) {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.Pool);
                amenity.Pool = true;
            }
            // Whatever remains after the Pool check is discarded without error, so bits for flags
            // not tested here are ignored.
            return amenity;
        }

        /// <summary>
        /// Same subtraction decoding as the integer overload, with the number read from the text of
        /// the "amenities" child element. Its sequence starts at ToursShuttle, so DogPark is never
        /// assigned here and keeps its default.
        /// </summary>
        public static Amenities ConstructAmenities(XElement xElement) {
            // Element returns null when no "amenities" child exists, and reading Value from it
            // then throws NullReferenceException; text that is not a valid Int32 makes
            // Convert.ToInt32 throw FormatException or OverflowException.
            var amenityInt = Convert.ToInt32(xElement.Element("amenities").Value.Trim());
            Amenities amenity = new Amenities();
            // From here the checks follow the integer overload from ToursShuttle down to Pool in
            // the same order, which the subtraction depends on.
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.ToursShuttle) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.ToursShuttle);
                amenity.ToursShuttle = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.Pavilion) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.Pavilion);
                amenity.Pavilion = true;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.Firewood) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.Firewood);
                amenity.Firewood = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.LpGas) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.LpGas);
                amenity.LpGas = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.WirelessInternet) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.WirelessInternet);
                amenity.WirelessInternet = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.SnackbarFood) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.SnackbarFood);
                amenity.SnackbarFood = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.HotTubSauna) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.HotTubSauna);
                amenity.HotTubSauna = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.BicycleRentals) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.BicycleRentals);
                amenity.BicycleRentals = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.KampingKitchen) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.KampingKitchen);
                amenity.KampingKitchen = true;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.MiniGolf) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.MiniGolf);
                amenity.MiniGolf = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.CableTv) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.CableTv);
                amenity.CableTv = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.Fishing) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.Fishing);
                amenity.Fishing = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.Pool) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.Pool);
                amenity.Pool = true;
            }
            return amenity;
        }

        /// <summary>
        /// Same decoding for a number given as text; the parameter holds the number itself, not
        /// XML. Convert.ToInt32 returns 0 for a null string, which yields a default Amenities, and
        /// throws FormatException or OverflowException for text that is not a valid Int32.
        /// </summary>
        public static Amenities ConstructAmenities(string amenitiesXElement) {
            var amenityInt = Convert.ToInt32(amenitiesXElement);
            // KampK9, SitePad and RvRental are no longer in this flag so returning false for those.
            Amenities amenity = new Amenities();
            
            // The sequence matches the XElement overload exactly, so both produce the same
            // Amenities for the same number.
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.ToursShuttle) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.ToursShuttle);
                amenity.ToursShuttle = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.Pavilion) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.Pavilion);
                amenity.Pavilion = true;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.Firewood) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.Firewood);
                amenity.Firewood = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.LpGas) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.LpGas);
                amenity.LpGas = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.WirelessInternet) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.WirelessInternet);
                amenity.WirelessInternet = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.SnackbarFood) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.SnackbarFood);
                amenity.SnackbarFood = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.HotTubSauna) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.HotTubSauna);
                amenity.HotTubSauna = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.BicycleRentals) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.BicycleRentals);
                amenity.BicycleRentals = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.KampingKitchen) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.KampingKitchen);
                amenity.KampingKitchen = true;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.MiniGolf) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.MiniGolf);
                amenity.MiniGolf = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.CableTv) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.CableTv);
                amenity.CableTv = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.Fishing) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.Fishing);
                amenity.Fishing = Models.Amenities.AMENITY_YES;
            }
            if (amenityInt - Convert.ToInt32(Campground.AmenityFlags.Pool) >= 0)
            {
                amenityInt = amenityInt - Convert.ToInt32(Campground.AmenityFlags.Pool);
                amenity.Pool = true;
            }
            // As in the other decoders, any remainder left after Pool is dropped.
            return amenity;
        }
    }
}
