/*
 * Converts a search-service response into the mobile SearchResult. The top-level Construct maps
 * the result's campgrounds, redirect and search locations through overloads, then maps the result
 * type. Every campground list, including those nested in search locations, is filtered against the
 * caller's full campground list: only IDs found there are kept, and locally held fields such as
 * filters and favorite state are copied from the local match. Null arrays and a null redirect
 * become empty objects rather than nulls.
 */
using System;
using System.Collections.Generic;

namespace Renvedor.Mobile.Models
{   
	public class SearchResultFactory
	{
		/// <summary>
		/// Shared en-US number format for decimal conversion, so coordinates convert with en-US
		/// rules, a period as the decimal point, whatever the device culture.
		/// </summary>
		private static System.IFormatProvider fpUsNumberFormatProvider = new System.Globalization.CultureInfo("en-US").NumberFormat;

		/// <summary>
		/// Entry point. lAllCampgrounds is only searched here and in the overloads, never changed;
		/// the service result itself must not be null.
		/// </summary>
		public static SearchResult Construct(ref List<Campground> lAllCampgrounds, Renvedor.SearchServices.SearchResult srServicesSearchResult)
		{
			var srMobileSearchResult = new SearchResult();

			srMobileSearchResult.Campgrounds = SearchResultFactory.Construct(ref lAllCampgrounds, srServicesSearchResult.Campgrounds);
			srMobileSearchResult.Redirect = SearchResultFactory.Construct(srServicesSearchResult.Redirect);
			srMobileSearchResult.SearchLocationList = SearchResultFactory.Construct(ref lAllCampgrounds, srServicesSearchResult.SearchLocationList);

			SearchResult.SearchResultTypes eSearchResult;

			// Maps the result type by name. A service value whose name has no matching mobile
			// member falls back to Keyword instead of throwing.
			if (Enum.TryParse<SearchResult.SearchResultTypes>(srServicesSearchResult.SearchResultType.ToString(), out eSearchResult))
			{
				srMobileSearchResult.SearchResultType = eSearchResult;
			}
			else
			{
				srMobileSearchResult.SearchResultType = SearchResult.SearchResultTypes.Keyword;
			}


			srMobileSearchResult.SearchTime = srServicesSearchResult.SearchTime;

			return srMobileSearchResult;
		}

		/// <summary>
		/// Keeps only service campgrounds whose ID appears in lAllCampgrounds, in service order.
		/// Example: service IDs 5, 9 and 12 with local IDs 5 and 12 yield two campgrounds, for 5
		/// and 12. Each match does a linear Find, so cost grows with both list sizes. A null array
		/// yields an empty list.
		/// </summary>
		public static List<Campground> Construct(ref List<Campground> lAllCampgrounds, Renvedor.SearchServices.Campground[] cServicesCampgrounds)
		{
			var lMobileCampgrounds = new List<Campground>();

			if (cServicesCampgrounds != null)
			{
				foreach (Renvedor.SearchServices.Campground cServicesCampground in cServicesCampgrounds)
				{
					// Find returns the first local campground with this ID, or null if none;
					// unmatched campgrounds are skipped.
					var campground = lAllCampgrounds.Find(c => c.CampgroundID == cServicesCampground.CampgroundID);

                    if (campground != null)
                    {
                        var cMobileCampground = new Campground();

                        // Identity, location, address, image and distance come from the search
                        // service.
                        cMobileCampground.CampgroundID = cServicesCampground.CampgroundID;
                        cMobileCampground.Name = cServicesCampground.Name;
                        cMobileCampground.Alias = cServicesCampground.Alias;
                        // Converted with the en-US provider so the decimal point is read the same
                        // on every device.
                        cMobileCampground.Latitude = Convert.ToDecimal(cServicesCampground.Latitude, fpUsNumberFormatProvider);
                        cMobileCampground.Longitude = Convert.ToDecimal(cServicesCampground.Longitude, fpUsNumberFormatProvider);
                        cMobileCampground.Address = cServicesCampground.Address;
                        cMobileCampground.City = cServicesCampground.City;
                        cMobileCampground.StateProvince = cServicesCampground.StateProvince;                        
                        cMobileCampground.CampgroundImage = cServicesCampground.CampgroundImage;
                        cMobileCampground.DistanceFromCurrentLocation = cServicesCampground.Distance;

                        // Filter data, reservation flag, region details and favorite state come
                        // from the local copy, so they reflect local data rather than the search
                        // response.
                        cMobileCampground.FilterAccomodations = campground.FilterAccomodations;
                        cMobileCampground.FilterAmenities = campground.FilterAmenities;
                        cMobileCampground.ActivateReservations = campground.ActivateReservations;
                        cMobileCampground.StateProvinceCode = campground.StateProvinceCode;
                        cMobileCampground.PostalCode = campground.PostalCode;
                        cMobileCampground.Country = campground.Country;
                        cMobileCampground.IsFavorite = campground.IsFavorite;

                        if (cMobileCampground != null)
                        {
                            lMobileCampgrounds.Add(cMobileCampground);
                        }
                    }
				}
			}

			return lMobileCampgrounds;
		}

		/// <summary>
		/// Always returns a Redirect; when the service redirect is null the result is an empty
		/// instance with default fields, not null.
		/// </summary>
		public static Redirect Construct(Renvedor.SearchServices.Redirect rServicesRedirect)
		{
			var rMobileRedirect = new Redirect();

			if (rServicesRedirect != null)
			{
				rMobileRedirect.KeywordCount = rServicesRedirect.KeywordCount;
				rMobileRedirect.Keywords = rServicesRedirect.Keywords;
				rMobileRedirect.RedirectID = rServicesRedirect.RedirectID;
				rMobileRedirect.RedirectUrl = rServicesRedirect.RedirectUrl;
				rMobileRedirect.SiteID = rServicesRedirect.SiteID;
			}

			return rMobileRedirect;
		}

		/// <summary>
		/// Maps each search location and filters its campgrounds through the same local-match rule,
		/// so locations keep their order but may end up with fewer or no campgrounds. A null array
		/// yields an empty list.
		/// </summary>
		public static List<SearchLocation> Construct(ref List<Campground> lAllCampgrounds, Renvedor.SearchServices.SearchLocation[] lServicesSearchLocations)
		{
			var lMobileSearchLocations = new List<SearchLocation>();

			if (lServicesSearchLocations != null)
			{
				foreach (Renvedor.SearchServices.SearchLocation slServicesSearchLocation in lServicesSearchLocations)
				{
					var slMobileSearchLocation = new SearchLocation();

					slMobileSearchLocation.Campgrounds = SearchResultFactory.Construct(ref lAllCampgrounds, slServicesSearchLocation.Campgrounds);
					slMobileSearchLocation.GoogleGeocodeTypes = slServicesSearchLocation.GoogleGeocodeTypes;
					slMobileSearchLocation.KeywordCount = slServicesSearchLocation.KeywordCount;
					slMobileSearchLocation.Latitude = slServicesSearchLocation.Latitude;
					slMobileSearchLocation.Location = slServicesSearchLocation.Location;
					slMobileSearchLocation.Longitude = slServicesSearchLocation.Longitude;

					lMobileSearchLocations.Add(slMobileSearchLocation);
				}
			}
			return lMobileSearchLocations;
		}
	}
}
