/*
 * Converts search-availability data between the filter screen's view model, the search model, the
 * SQLite row and the REST request and response, then binds a response back onto a campground list
 * item. A typical path runs from the filter view model (with or without a campground) to the
 * search model. That model becomes a request carrying an ISO check-in date, a night count, site
 * class ids and an equipment id. The response becomes details, which BindSearchAvailabilityDetails
 * writes onto the item. Site class ids 2, 3 and 1 are tied to the RV, cabin/lodging and tent flags
 * both in ConvertSiteClassIds and in the binding, so the two places must stay in step. The only
 * shared state is the static EquipmentTypes table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Renvedor.MobileApplicationV3.Models.Objects.Rest;
using Renvedor.MobileApplicationV3.Models.Objects.SearchAvailability;
using Renvedor.MobileApplicationV3.ViewModels;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    public static class SearchAvailabilityFactory
    {
        /// <summary>
        /// Builds the search model for one campground, taking both ids from the campground and
        /// everything else from the filter. Both calendar dates must be selected, since the
        /// null-forgiving .Value throws InvalidOperationException when either one is unset.
        /// </summary>
        public static SearchAvailability ConstructSearchAvailability(Campground campground, SearchAvailabilityFilterViewModel searchAvailabilityViewModel)
        {
            // An equipment length that is not a whole number falls back to 0: "32" gives 32, while
            // "" or "32 ft" gives 0.
            bool lengthIsValid = int.TryParse(searchAvailabilityViewModel.EquipmentLength, out int equipmentLength);
            return new SearchAvailability
            {
                ReservationId = campground.OperationID,
                CampgroundId = campground.CampgroundID,
                StartDate = searchAvailabilityViewModel.Calendar.SelectedStartDate!.Value,
                EndDate = searchAvailabilityViewModel.Calendar.SelectedEndDate!.Value,
                Adults = searchAvailabilityViewModel.AdultsCount,
                Children = ConvertChildrenViewModelToChild(searchAvailabilityViewModel.Children.ToList()),
                HasPet = searchAvailabilityViewModel.HasPets,
                HasRvSites = searchAvailabilityViewModel.HasRvSites,
                HasCabinLodgingSites = searchAvailabilityViewModel.HasCabinLodging,
                HasTentSites = searchAvailabilityViewModel.HasTentSite,
                HasSlideOuts = searchAvailabilityViewModel.HasSlideouts,
                EquipmentType = searchAvailabilityViewModel.EquipmentType,
                EquipmentLength = lengthIsValid ? equipmentLength : 0,
                Distance = searchAvailabilityViewModel.Distance
            };
        }

        /// <summary>
        /// Turns the search model into the REST request. Length of stay is the whole days between
        /// the two dates, with any partial day dropped: an end 3 days after the start gives 3, and
        /// an end 2.5 days after gives 2. The equipment type must be one of the EquipmentTypes
        /// keys.
        /// </summary>
        public static SearchAvailabilityRequest ConstructSearchAvailabilityRequest(SearchAvailability searchAvailabilityDetails)
        {
            // The "O" format produces an ISO 8601 round-trip string, so the check-in date is sent
            // with its full time of day.
            var culture = new CultureInfo("en-US");

            return new SearchAvailabilityRequest
            {
                ReservationId = searchAvailabilityDetails.ReservationId,
                CampgroundId = searchAvailabilityDetails.CampgroundId,
                CheckInDate = searchAvailabilityDetails.StartDate.ToString("O", culture),
                LengthOfStay = (searchAvailabilityDetails.EndDate - searchAvailabilityDetails.StartDate).Days,
                SiteClassIds = ConvertSiteClassIds(searchAvailabilityDetails),
                EquipmentId = ConvertEquipmentTypeToInt(searchAvailabilityDetails.EquipmentType),
                NumberOfAdults = searchAvailabilityDetails.Adults,
                ChildrenAges = ConvertChildListToIntList(searchAvailabilityDetails.Children),
                SlideoutsRequested = searchAvailabilityDetails.HasSlideOuts,
                TravelingWithPets = searchAvailabilityDetails.HasPet,
                EquipmentLength = searchAvailabilityDetails.EquipmentLength

        };
        }

        /// <summary>
        /// Copies the details list and the error message; BindSearchAvailabilityDetails later
        /// treats any non-empty ErrorMessage as a failed search.
        /// </summary>
        public static SearchAvailabilityDetails ConstructSearchAvailabilityDetails(SearchAvailabilityResponse searchAvailabilityResponse)
        {
            return new SearchAvailabilityDetails
            {
               ReservationsDetails = searchAvailabilityResponse.SearchAvailabilityDetails,
               ErrorMessage = searchAvailabilityResponse.ErrorMessage
            };
        }

        /// <summary>
        /// Rebuilds the search model from a stored SQLite row; the reservation and campground ids
        /// are not copied here, so they keep their defaults.
        /// </summary>
        public static Models.SearchAvailability ConstructSearchAvailability(Objects.SQLite.SearchAvailability searchAvailability)
        {
            return new Models.SearchAvailability
            {
                StartDate = searchAvailability.StartDate,
                EndDate = searchAvailability.EndDate,
                Adults = searchAvailability.Adults,
                Children = searchAvailability.Children,
                HasPet = searchAvailability.HasPet,
                HasRvSites = searchAvailability.HasRvSites,
                HasCabinLodgingSites = searchAvailability.HasCabinLodgingSites,
                HasTentSites = searchAvailability.HasTentSites,
                HasSlideOuts = searchAvailability.HasSlideOuts,
                EquipmentType = searchAvailability.EquipmentType,
                EquipmentLength = searchAvailability.EquipmentLength,
                Distance = searchAvailability.Distance
            };
        }

        /// <summary>
        /// Maps the search model to a SQLite row without the ids, stamping DateCreated with the
        /// device's local time on every call.
        /// </summary>
        public static Objects.SQLite.SearchAvailability ConstructSearchAvailability(Models.SearchAvailability searchAvailability)
        {
            return new Objects.SQLite.SearchAvailability
            {
                StartDate = searchAvailability.StartDate,
                EndDate = searchAvailability.EndDate,
                Adults = searchAvailability.Adults,
                Children = searchAvailability.Children,
                HasPet = searchAvailability.HasPet,
                HasRvSites = searchAvailability.HasRvSites,
                HasCabinLodgingSites = searchAvailability.HasCabinLodgingSites,
                HasTentSites = searchAvailability.HasTentSites,
                HasSlideOuts = searchAvailability.HasSlideOuts,
                EquipmentType = searchAvailability.EquipmentType,
                EquipmentLength = searchAvailability.EquipmentLength,
                Distance = searchAvailability.Distance,
                DateCreated = DateTime.Now
            };
        }

        /// <summary>
        /// Same mapping as the campground overload but without the reservation and campground ids,
        /// so the same rules apply: both calendar dates must be set, and an unparsable length
        /// becomes 0.
        /// </summary>
        public static Models.SearchAvailability ConstructSearchAvailability(SearchAvailabilityFilterViewModel searchAvailability)
        {
            bool lengthIsValid = int.TryParse(searchAvailability.EquipmentLength, out int equipmentLength);
            return new Models.SearchAvailability
            {
                StartDate = searchAvailability.Calendar.SelectedStartDate!.Value,
                EndDate = searchAvailability.Calendar.SelectedEndDate!.Value,
                Adults = searchAvailability.AdultsCount,
                Children = ConvertChildrenViewModelToChild(searchAvailability.Children.ToList()),
                HasPet = searchAvailability.HasPets,
                HasRvSites = searchAvailability.HasRvSites,
                HasCabinLodgingSites = searchAvailability.HasCabinLodging,
                HasTentSites = searchAvailability.HasTentSite,
                HasSlideOuts = searchAvailability.HasSlideouts,
                EquipmentType = searchAvailability.EquipmentType,
                EquipmentLength = lengthIsValid ? equipmentLength : 0,
                Distance = searchAvailability.Distance
            };
        }


        /// <summary>
        /// Writes one campground's availability result onto its list item. If the item is no longer
        /// in CampgroundSearchResults, the method returns before marking the search finished.
        /// Results are only applied while the CampgroundResults screen is current; on any other
        /// screen, a successful result just marks the item finished. A null result or any error
        /// message hides availability and shows the error instead.
        /// </summary>
        public static void BindSearchAvailabilityDetails(ref CampgroundListItemViewModel campgroundItem, SearchAvailabilityDetails? reservationDetails, FindRenvedorPageViewModel findARenvedorViewPageViewModel)
        {
            if (reservationDetails != null && string.IsNullOrEmpty(reservationDetails.ErrorMessage))
            {
                if (!findARenvedorViewPageViewModel.CampgroundSearchResults.Contains(campgroundItem))
                {
                    return;
                }

                if (findARenvedorViewPageViewModel.CurrentContentScreen == FindRenvedorPageViewModel.FindARenvedorScreen.CampgroundResults)
                {
                     // An empty details list hides availability for this campground, but the error
                     // flag below is still cleared.
                     if (!reservationDetails.ReservationsDetails.Any())
                     {
                        campgroundItem.IsSearchAvailabilityVisible = false;
                     }
                     else
                     {
                         // A site class is shown only if the filter asked for it and the response
                         // has an entry with the matching id; the first match supplies
                         // availability and the reserve link. Example: RV requested and an id 2
                         // entry marked unavailable gives FilterHasRvSites true and HasRVSites
                         // false.
                         if (findARenvedorViewPageViewModel.SearchAvailabilityFilter.HasRvSites && reservationDetails.ReservationsDetails?.Where(x => x.SiteClassId == 2).FirstOrDefault() != null)
                         {
                            campgroundItem.FilterHasRvSites = true;
                            campgroundItem.HasRVSites = reservationDetails.ReservationsDetails.Where(x => x.SiteClassId == 2).FirstOrDefault()!.IsAvailable;
                            campgroundItem.RvReserveUrl = reservationDetails.ReservationsDetails.Where(x => x.SiteClassId == 2).FirstOrDefault()!.ReserveLinkUrl;
                         }
                         else
                         {
                               // Both flags are cleared here, and any reserve URL set earlier is
                               // left as it was.
                               campgroundItem.HasRVSites = false;
                               campgroundItem.FilterHasRvSites = false;
                         }

                         // Cabin/lodging uses id 3, matching ConvertSiteClassIds.
                         if (findARenvedorViewPageViewModel.SearchAvailabilityFilter.HasCabinLodging && reservationDetails.ReservationsDetails?.Where(x => x.SiteClassId == 3).FirstOrDefault() != null)
                         {
                            campgroundItem.FilterHasCabinLodgingSites = true;
                            campgroundItem.HasLodgingSites = reservationDetails.ReservationsDetails.Where(x => x.SiteClassId == 3).FirstOrDefault()!.IsAvailable;
                            campgroundItem.CabinLodgingReserveUrl = reservationDetails.ReservationsDetails.Where(x => x.SiteClassId == 3).FirstOrDefault()!.ReserveLinkUrl;
                         }
                         else
                         {
                               campgroundItem.HasLodgingSites = false;
                               campgroundItem.FilterHasCabinLodgingSites = false;
                         }

                         // Tent uses id 1, matching ConvertSiteClassIds.
                         if (findARenvedorViewPageViewModel.SearchAvailabilityFilter.HasTentSite && reservationDetails.ReservationsDetails?.Where(x => x.SiteClassId == 1).FirstOrDefault() != null)
                         {
                            campgroundItem.FilterHasTentSites = true;
                            campgroundItem.HasTentSites = reservationDetails.ReservationsDetails.Where(x => x.SiteClassId == 1).FirstOrDefault()!.IsAvailable;
                            campgroundItem.TentReserveUrl = reservationDetails.ReservationsDetails.Where(x => x.SiteClassId == 1).FirstOrDefault()!.ReserveLinkUrl;
                         }
                         else
                         {
                               campgroundItem.HasTentSites = false;
                               campgroundItem.FilterHasTentSites = false;
                         }
                     }

                    campgroundItem.HasSearchAvailabilityErrorMessage = false;
                }
            }
            else
            {
                campgroundItem.HasSearchAvailabilityErrorMessage = true;
                campgroundItem.IsSearchAvailabilityVisible = false;
                // With a null result the message becomes null, while the error flag is still set.
                campgroundItem.ErrorMessage = reservationDetails?.ErrorMessage;
            }
            // Reached on every path except the early return for an item missing from the results.
            campgroundItem.HasSearchAvailabilityFinished = true;
        }

        /// <summary>
        /// Numbers the child view models from 1 in list order: ages [4, 9] become entries
        /// constructed with 1 and 2 that carry those ages. An empty input gives an empty list.
        /// </summary>
        public static List<ChildrenViewModel> ConvertChildToViewModel(List<Children> listOfChildren)
        {
            var listOfChildrenViewModels = new List<ChildrenViewModel>();

            if (listOfChildren.Count == 0)
            {
                return listOfChildrenViewModels;
            }

            for (int index = 0; index < listOfChildren.Count; index++)
            {
                var newChildrenViewModelToAdd = new ChildrenViewModel(index + 1)
                {
                    ChildAge = listOfChildren[index].Age
                };
                listOfChildrenViewModels.Add(newChildrenViewModelToAdd);
            }
            return listOfChildrenViewModels;
        }

        /// <summary>
        /// Copies only each stored child's age, keeping the order.
        /// </summary>
        public static List<Children> ConvertSQLiteChildrenToChildren(List<Objects.SQLite.Children> listOfChildren)
        {
            var listOfRestChildren = new List<Children>();

            if (listOfChildren.Count == 0)
            {
                return listOfRestChildren;
            }

            for (int index = 0; index < listOfChildren.Count; index++)
            {
                var restChild = new Children
                {
                    Age = listOfChildren[index].Age
                };
                listOfRestChildren.Add(restChild);
            }
            return listOfRestChildren;
        }

        /// <summary>
        /// Keeps only the ages, in order, leaving out the view model numbering; both filter-based
        /// constructors go through here.
        /// </summary>
        private static List<Children> ConvertChildrenViewModelToChild(List<ChildrenViewModel> listOfChildrenViewModels)
        {
            var listOfChildren = new List<Children>();

            if (listOfChildrenViewModels.Count == 0)
            {
                return listOfChildren;
            }

            foreach (var childViewModel in listOfChildrenViewModels)
            {
                var newChild = new Children
                {
                    Age = childViewModel.ChildAge
                };
                listOfChildren.Add(newChild);
            }

            return listOfChildren;
        }

        /// <summary>
        /// Flattens children to their ages for the request's ChildrenAges, in the same order.
        /// </summary>
        private static List<int> ConvertChildListToIntList(List<Children> childList)
        {
            var ages = new List<int>();
            foreach (var child in childList)
            {
                ages.Add(child.Age);
            }
            return ages;
        }

        /// <summary>
        /// Adds ids in the fixed order RV, cabin/lodging, tent: RV plus tent gives [2, 1], and no
        /// selection gives an empty list.
        /// </summary>
        private static List<int> ConvertSiteClassIds(Models.SearchAvailability searchAvailability)
        {
            var siteClassIds = new List<int>();

            if (searchAvailability.HasRvSites)
            {
                siteClassIds.Add(2);
            }

            if (searchAvailability.HasCabinLodgingSites)
            {
                siteClassIds.Add(3);
            }

            if (searchAvailability.HasTentSites)
            {
                siteClassIds.Add(1);
            }

            return siteClassIds;
        }

        /// <summary>
        /// Every key is lowercase, which is why ConvertEquipmentTypeToInt lowercases its input
        /// before the lookup.
        /// </summary>
        public static readonly Dictionary<string, int> EquipmentTypes = new Dictionary<string, int>
            {
                {"automobile", 1},
                {"boat", 2},
                {"bike/motorcycle", 3},
                {"motorhome", 5},
                {"motorhome towing", 6},
                {"tent trailer", 7},
                {"other", 8},
                {"pickup camper", 9},
                {"tent", 11},
                {"toy hauler", 12},
                {"travel trailer", 13},
                {"van", 14},
                {"fifth wheel", 18},
                {"storage", 19},
                {"horse trailer", 21},
                {"roof top tent", 22},
            };

        /// <summary>
        /// A type that matches no key after lowercasing, such as an empty string, throws
        /// KeyNotFoundException, and a null type throws NullReferenceException at ToLower.
        /// </summary>
        private static int ConvertEquipmentTypeToInt(string equipmentType)
        {
            var lowercase = equipmentType.ToLower();
            return EquipmentTypes[lowercase];
        }
    }
}
