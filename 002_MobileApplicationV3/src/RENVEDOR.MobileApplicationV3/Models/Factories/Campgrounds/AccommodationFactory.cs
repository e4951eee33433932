/*
 * Turns an integer of accommodation flags into sets of text: one method gives display labels, the
 * other gives single-letter site-type codes. The two methods read the same number differently. The
 * first removes flag values by subtraction in a fixed order, while the second tests bits with AND.
 * Both return a new HashSet, so callers get no guaranteed order of entries.
 */
using System;
using System.Collections.Generic;

namespace Renvedor.MobileApplicationV3.Models.Factories.Campgrounds
{
	public class AccommodationFactory
	{
		/// <summary>
		/// Works from CareCamps down to Unique. Whenever the remaining value is still at least a
		/// flag's value, it subtracts that value and adds the flag's label. The test compares sizes
		/// rather than bits, so which labels are chosen depends on the order of these checks.
		/// Reordering the checks or changing the flag values changes the result.
		/// </summary>
		public static HashSet<string> ConstructAccomodations(int accomodationInt)
		{
			HashSet<string> result = new HashSet<string>();
			if (accomodationInt - Convert.ToInt32(Campground.AccommodationFlags.CareCamps) >= 0)
			{
				accomodationInt -= Convert.ToInt32(Campground.AccommodationFlags.CareCamps);
				result.Add("Care Camps");
			}

			if (accomodationInt - Convert.ToInt32(Campground.AccommodationFlags.VKRAppreciation) >= 0)
			{
				accomodationInt -= Convert.ToInt32(Campground.AccommodationFlags.VKRAppreciation);
				result.Add("Rewards Appreciation");
			}

			if (accomodationInt - Convert.ToInt32(Campground.AccommodationFlags.FathersDay) >= 0)
			{
				accomodationInt -= Convert.ToInt32(Campground.AccommodationFlags.FathersDay);
				result.Add("Fathers Day");
			}

			if (accomodationInt - Convert.ToInt32(Campground.AccommodationFlags.KampK9) >= 0)
			{
				accomodationInt -= Convert.ToInt32(Campground.AccommodationFlags.KampK9);
				result.Add("KampK9");
			}

			if (accomodationInt - Convert.ToInt32(Campground.AccommodationFlags.KampGreen) >= 0)
			{
				accomodationInt -= Convert.ToInt32(Campground.AccommodationFlags.KampGreen);
				result.Add("Kamp Green");
			}

			if (accomodationInt - Convert.ToInt32(Campground.AccommodationFlags.ExtendedStays) >= 0)
			{
				accomodationInt -= Convert.ToInt32(Campground.AccommodationFlags.ExtendedStays);
				result.Add("Extended Stays");
			}

			if (accomodationInt - Convert.ToInt32(Campground.AccommodationFlags.Groups) >= 0)
			{
				accomodationInt -= Convert.ToInt32(Campground.AccommodationFlags.Groups);
				result.Add("Groups");
			}

			if (accomodationInt - Convert.ToInt32(Campground.AccommodationFlags.CabinsLodging) >= 0)
			{
				accomodationInt -= Convert.ToInt32(Campground.AccommodationFlags.CabinsLodging);
				result.Add("Cabins & Lodging");
			}

			if (accomodationInt - Convert.ToInt32(Campground.AccommodationFlags.RVSite) >= 0)
			{
				accomodationInt -= Convert.ToInt32(Campground.AccommodationFlags.RVSite);
				result.Add("RV Site");
			}

			if (accomodationInt - Convert.ToInt32(Campground.AccommodationFlags.TentSite) >= 0)
			{
				accomodationInt -= Convert.ToInt32(Campground.AccommodationFlags.TentSite);
				result.Add("Tent Site");
			}

			if (accomodationInt - Convert.ToInt32(Campground.AccommodationFlags.Unique) >= 0)
			{
				accomodationInt -= Convert.ToInt32(Campground.AccommodationFlags.Unique);
				result.Add("Unique");
			}

			// Any value left over after the Unique check is dropped, and the set is empty when no
			// check matched.
			return result;
		}
		/// <summary>
		/// Only these four site-type flags produce symbols, and any other flags in the input are
		/// ignored. Each test uses AND, so a flag matches when the input shares any bit with it, no
		/// matter which other flags are set.
		/// </summary>
		public static HashSet<string> ConstructSiteTypeSymbols(int accommodationInt)
		{
			HashSet<string> result = new HashSet<string>();

			if ((accommodationInt & Convert.ToInt32(Campground.AccommodationFlags.CabinsLodging)) != 0)
			{
				// The subtraction only changes the local copy for the later AND tests, and nothing
				// reads it after the last check.
				accommodationInt -= Convert.ToInt32(Campground.AccommodationFlags.CabinsLodging);
				result.Add("K");
			}
			if ((accommodationInt & Convert.ToInt32(Campground.AccommodationFlags.RVSite)) != 0)
			{
				accommodationInt -= Convert.ToInt32(Campground.AccommodationFlags.RVSite);
				result.Add("R");
			}
			if ((accommodationInt & Convert.ToInt32(Campground.AccommodationFlags.TentSite)) != 0)
			{
				accommodationInt -= Convert.ToInt32(Campground.AccommodationFlags.TentSite);
				result.Add("T");
			}
			if ((accommodationInt & Convert.ToInt32(Campground.AccommodationFlags.Unique)) != 0)
			{
				accommodationInt -= Convert.ToInt32(Campground.AccommodationFlags.Unique);
				result.Add("S");
			}

			return result;
		}
	}
}
