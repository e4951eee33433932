/*
 * Builds ReservationDetailsViewModel objects from reservation records and, when one can be
 * fetched, from the campground each belongs to. It also turns a finished view model into plain
 * text for sharing. ConstructReservationDetailsViewModels walks a list of reservations and fetches
 * each campground once through CampgroundsBLL. It then calls ConstructValidCampground, or
 * ConstructNonValidCampground when no campground is available or anything throws. Both
 * constructors copy fields into a new view model and then fill its equipment, guest and payment
 * line-item collections from helpers that read the view model itself. GenerateReservationShareText
 * appends five sections to a caller-supplied StringBuilder in a fixed order, giving the text form
 * of the same line items.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models.Objects.Reservations;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    /// <summary>
    /// Has only static methods and no fields, so calls share no state beyond the per-call
    /// campground dictionary and any StringBuilder a caller passes in.
    /// </summary>
    public class ReservationDetailsViewModelFactory
    {
        /// <summary>
        /// Repositions the properties from ReservationDetails and Campground into a ReservationDetailsViewModel.
        /// Sets IsValidCampground = true. 
        /// </summary>
        /// <param name="campground"></param>
        /// <param name="reservationDetails"></param>
        /// <param name="deviceProfile"></param>
        /// <param name="expressArrival"></param>
        /// <returns></returns>
        public static ReservationDetailsViewModel ConstructValidCampground(Campground campground, ReservationDetail reservationDetails, DeviceProfile deviceProfile, ExpressArrival expressArrival = null)
        {
            // The price summary on the reservation details uses the currency of the country where the campground is located.
            var countryCurrencyCode = campground.Country.Equals("united states", StringComparison.OrdinalIgnoreCase) ? "US" : campground.Country.Equals("canada", StringComparison.OrdinalIgnoreCase) ? "C" : "";

            // The currency code above is "US" or "C" only for those two country names, compared
            // case-insensitively; any other country gives an empty code. CampgroundAddress keeps
            // the reservation's value unless it is null, so an empty string is kept rather than
            // replaced. EmailAddress prefers ReservationEmailAddress, then EmailAddress, then an
            // empty string. RewardsAmount is formatted as currency in the device's current
            // culture, not in the campground's country currency.
            ReservationDetailsViewModel vm = new ReservationDetailsViewModel
            {
                ID = reservationDetails.ID,
                ReservationID = reservationDetails.ReservationNumber,
                CampgroundID = reservationDetails.CampgroundID,
                CampgroundName = reservationDetails.CampgroundName,
                ArrivalDate = reservationDetails.ArrivalDate,
                DepartDate = reservationDetails.DepartDate,
                Nights = reservationDetails.Nights,
                Status = reservationDetails.Status,
                Adults = reservationDetails.Adults,
                Children = reservationDetails.Children,
                ExternalRef = reservationDetails.ExternalRef,
                PointsEarned = reservationDetails.PointsEarned,
                CampgroundImage = campground.CampgroundImage,
                DefaultImage = campground.DefaultImage,
                Site = reservationDetails.SiteNumber,
                CampgroundAddress = reservationDetails.CampgroundAddress == null ? campground.Address : reservationDetails.CampgroundAddress,
                PhotoMaxWidth = PhotoHelper.GetPhotoRequestMaxWidth(deviceProfile),
                Segmentation = campground.Segmentation,
                IsValidCampground = true,
                ExpressArrival = expressArrival,
                CampgroundPhoneNumber = campground.PhoneNumberInformation,
                PointsHeld = reservationDetails.PointsHeld,
                PointsHeldDollarAmount = reservationDetails.PointsHeldDollarAmount,
                CreationDate = reservationDetails.CreationDate,
                ReservationId = reservationDetails.ReservationId,
                RewardsAmount = reservationDetails.RewardsAmount.ToString("C", CultureInfo.CurrentCulture),
                Cancelled = reservationDetails.Cancelled,
                DepositAmount = reservationDetails.DepositAmount,
                AmountDue = reservationDetails.AmountDue,
                PricingGroupId = reservationDetails.PricingGroupId,
                EquipmentType = reservationDetails.EquipmentType,
                HasPets = reservationDetails.HasPets,
                HasSlideouts = reservationDetails.HasSlideouts,
                PricingGroupDescription = reservationDetails.PricingGroupDescription,
                PricingGroupPhoto = reservationDetails.PricingGroupPhoto,
                PricingGroupTitle = reservationDetails.PricingGroupTitle,
                TotalDiscountsAmount = reservationDetails.TotalDiscountsAmount,
                City = campground.City,
                StateProvinceCode = campground.StateProvinceCode,
                PostalCode = campground.PostalCode,
                EmailAddress = !string.IsNullOrEmpty(campground.ReservationEmailAddress) ? campground.ReservationEmailAddress : (!string.IsNullOrEmpty(campground.EmailAddress) ? campground.EmailAddress : ""),
                DiscountCode = reservationDetails.DiscountCode,
                GrossRegistrationAmount = reservationDetails.GrossRegistrationAmount,
                NetRegistrationAmount = reservationDetails.NetRegistrationAmount,
                HeldBy = reservationDetails.HeldBy,
                PaymentAmount = reservationDetails.PaymentAmount,
                CountryCurrencyCode = countryCurrencyCode,
                EquipmentLength = reservationDetails.EquipmentLength,
                CampgroundReservationNumber = campground.PhoneNumberReservation
            };

            // Update campground name to include segmentation.
            if (vm.Segmentation != Campground.SegmentationTypes.Standard)
            {
                // Builds from reservationDetails rather than vm, so the suffix is added exactly
                // once, with the enum value's text after a space. A Standard segmentation leaves
                // the name as the reservation gave it.
                vm.CampgroundName = reservationDetails.CampgroundName + $" {vm.Segmentation}";
            }           
            // The three helpers read values off vm, so they must run after the initializer and
            // after the name change above. Each returned list is copied into a new
            // ObservableCollection assigned to the view model.
            vm.EquipmentDetails = new System.Collections.ObjectModel.ObservableCollection<ReservationDetailItem>(GetEquipmentDetails(vm));
            vm.GuestDetails = new System.Collections.ObjectModel.ObservableCollection<ReservationDetailItem>(GetGuestDetails(vm));
            vm.PaymentDetails = new System.Collections.ObjectModel.ObservableCollection<ReservationDetailItem>(GetPaymentDetails(vm));

            return vm;
        }

        /// <summary>
        /// Repositions the properties from the ReservationDetails into a ReservationDetailsViewModel. 
        /// Sets IsValidCampground = false. 
        /// This occurs when the campground no longer exists or the API could not get the details for the campground. 
        /// </summary>
        /// <param name="reservationDetails"></param>
        /// <param name="deviceProfile"></param>
        /// <returns></returns>
        public static ReservationDetailsViewModel ConstructNonValidCampground(ReservationDetail reservationDetails, DeviceProfile deviceProfile)
        {
            // Fills only what the reservation itself carries. Campground-only fields such as City,
            // PostalCode, EmailAddress, CampgroundPhoneNumber, CampgroundReservationNumber and
            // CountryCurrencyCode are not set by this method. Segmentation is fixed to Standard,
            // so no suffix is added to the name, and CampgroundImage is a fixed local image file
            // name.
            ReservationDetailsViewModel vm = new ReservationDetailsViewModel
            {
                ID = reservationDetails.ID,
                ReservationID = reservationDetails.ReservationNumber,
                CampgroundID = reservationDetails.CampgroundID,
                CampgroundName = reservationDetails.CampgroundName,
                ArrivalDate = reservationDetails.ArrivalDate,
                DepartDate = reservationDetails.DepartDate,
                Nights = reservationDetails.Nights,
                Status = reservationDetails.Status,
                Adults = reservationDetails.Adults,
                Children = reservationDetails.Children,
                ExternalRef = reservationDetails.ExternalRef,
                PointsEarned = reservationDetails.PointsEarned,
                Site = reservationDetails.SiteNumber,
                PhotoMaxWidth = PhotoHelper.GetPhotoRequestMaxWidth(deviceProfile),
                PointsHeld = reservationDetails.PointsHeld,
                PointsHeldDollarAmount = reservationDetails.PointsHeldDollarAmount,
                CreationDate = reservationDetails.CreationDate,
                ReservationId = reservationDetails.ReservationId,
                RewardsAmount = reservationDetails.RewardsAmount.ToString("C", CultureInfo.CurrentCulture),
                Cancelled = reservationDetails.Cancelled,
                DepositAmount = reservationDetails.DepositAmount,
                AmountDue = reservationDetails.AmountDue,
                PricingGroupId = reservationDetails.PricingGroupId,
                EquipmentType = reservationDetails.EquipmentType,
                HasPets = reservationDetails.HasPets,
                HasSlideouts = reservationDetails.HasSlideouts,
                PricingGroupDescription = reservationDetails.PricingGroupDescription,
                PricingGroupPhoto = reservationDetails.PricingGroupPhoto,
                PricingGroupTitle = reservationDetails.PricingGroupTitle,
                TotalDiscountsAmount = reservationDetails.TotalDiscountsAmount,
                DiscountCode = reservationDetails.DiscountCode,
                GrossRegistrationAmount = reservationDetails.GrossRegistrationAmount,
                NetRegistrationAmount = reservationDetails.NetRegistrationAmount,
                HeldBy = reservationDetails.HeldBy,
                PaymentAmount = reservationDetails.PaymentAmount,
                EquipmentLength = reservationDetails.EquipmentLength,

                // Previously set by campground DTO, which is missing here. 
                CampgroundImage = "nophoto_renvedor_logo.png",
                Segmentation = Campground.SegmentationTypes.Standard,
                IsValidCampground = false,
                ExpressArrival = null,
            };

            // Built the same way and in the same order as for a valid campground, after every
            // field has been assigned.
            vm.EquipmentDetails = new System.Collections.ObjectModel.ObservableCollection<ReservationDetailItem>(GetEquipmentDetails(vm));
            vm.GuestDetails = new System.Collections.ObjectModel.ObservableCollection<ReservationDetailItem>(GetGuestDetails(vm));
            vm.PaymentDetails = new System.Collections.ObjectModel.ObservableCollection<ReservationDetailItem>(GetPaymentDetails(vm));

            return vm;
        }

        /// <summary>
        /// Get the List of Payment Details that make up a customer's reservation payment.
        /// </summary>
        /// <param name="reservationDetails"></param>
        /// <returns></returns>
        private static List<ReservationDetailItem> GetPaymentDetails(ReservationDetailsViewModel reservationDetails)
        {
            // A null view model gives an empty list instead of an exception. The guest and
            // equipment helpers do not have this check.
            if (reservationDetails == null)
            {
                return new List<ReservationDetailItem>();
            }

            // The gross and deposit rows appear for every reservation. The gross row's text comes
            // from AmountDueDisplay, while the bold amount-due row added further down uses
            // EstimatedAmountDueDisplay.
            List<ReservationDetailItem> list = new List<ReservationDetailItem>
            {
                new ReservationDetailItem
                {
                    Title = AppResources.Reservation_Details_Gross_Title,
                    Description = reservationDetails.AmountDueDisplay
                },
                new ReservationDetailItem
                {
                    Title = AppResources.Reservation_Details_Deposit_Title,
                    Description = reservationDetails.DepositAmountDisplay
                }
            };

            // Return here if historical or cancelled reservation. 
            if (reservationDetails.DepartDate < DateTime.Now
                || reservationDetails.Cancelled)
            {
                // DepartDate is compared with local DateTime.Now, so a stay counts as historical
                // as soon as its depart moment has passed. Example: a cancelled upcoming stay
                // returns here with just the two rows.
                return list;
            }

            // Upcoming, non-cancelled reservations get a bold amount-due row with a divider above
            // it. That makes three rows, or five when the points rows below are shown.
            list.Add(new ReservationDetailItem
            {
                Title = AppResources.Reservation_Details_Amount_Due_Title,
                Description = reservationDetails.EstimatedAmountDueDisplay,
                HasTopDivider = true,
                IsBold = true
            });


            // If Points used, show points + total after rewards applied.
            if (reservationDetails.IsPointsHeldDollarAmountVisible)
            {
                // The points row and the total-after-rewards row are added together or not at all,
                // both depending on IsPointsHeldDollarAmountVisible. The total is bold like the
                // amount-due row.
                list.Add(new ReservationDetailItem()
                {
                    Title = reservationDetails.PointsHeldDollarAmountTitle,
                    Description = reservationDetails.PointsHeldDollarAmountDisplay,
                });
                list.Add(new ReservationDetailItem()
                {
                    Title = reservationDetails.TotalAfterRewardsAppliedTitle,
                    Description = reservationDetails.TotalAfterRewardsApplied,
                    IsBold = true
                });
            }

            return list;
        }

        /// <summary>
        /// Contructs a list of Reservation Detail Viewmodels.
        /// </summary>
        /// <param name="reservationDetails"></param>
        /// <param name="deviceProfile"></param>
        /// <returns></returns>
        public static async Task<List<ReservationDetailsViewModel>> ConstructReservationDetailsViewModels(List<ReservationDetail> reservationDetails, DeviceProfile deviceProfile, CampgroundsBLL campgroundsBLL)
        {
            // Returned empty when the input is null or has no items.
            var ReservationDetailsViewModels = new List<ReservationDetailsViewModel>();
            
            if (reservationDetails?.Any() == true)
            {
                // Caches campgrounds by numeric ID for this call only, so several reservations at
                // the same campground cost one fetch. Only non-null results are stored. A
                // campground that came back null is requested again for the next reservation that
                // names it.
                Dictionary<int, Campground> campgroundDictionary = new Dictionary<int, Campground>();

                // Reservations are handled one at a time, and each fetch is awaited before the
                // next begins. The output therefore keeps the input order, minus any skipped
                // entries.
                foreach (var rd in reservationDetails)
                {
                    try
                    {
                        // A reservation whose CampgroundID is null, empty or not an integer
                        // produces no view model at all and is left out of the result. A failed
                        // lookup is different: it still yields a non-valid entry.
                        if (!string.IsNullOrEmpty(rd.CampgroundID) && int.TryParse(rd.CampgroundID, out int campID))
                        {
                            Campground campground = null;
                            ReservationDetailsViewModel reservationDetailsViewModel = null;

                            // A cache hit skips GetCampgroundAsync entirely. Since only non-null
                            // campgrounds are added, a hit always supplies a campground.
                            if (campgroundDictionary.ContainsKey(campID))
                            {
                                campgroundDictionary.TryGetValue(campID, out Campground campgroundFromDictionary);
                                
                                if (campgroundFromDictionary != null)
                                {
                                    campground = campgroundFromDictionary;
                                }
                            } else  {
                                campground = await campgroundsBLL.GetCampgroundAsync(campID, true);

                                if (campground != null)
                                {
                                    campgroundDictionary.TryAdd(campID, campground);                                    
                                }                                
                            }

                            // A null campground selects the non-valid constructor, so the
                            // reservation still appears, just without campground data or express
                            // arrival.
                            reservationDetailsViewModel = campground != null
                                ? ConstructValidCampground(campground, rd, deviceProfile)
                                : ConstructNonValidCampground(rd, deviceProfile);

                            if (reservationDetailsViewModel != null)
                            {
                                ReservationDetailsViewModels.Add(reservationDetailsViewModel);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception while fetching or building falls back to a non-valid entry
                        // for this reservation, so one failure does not stop the rest of the list.
                        // An exception thrown by ConstructNonValidCampground itself is not caught
                        // here and leaves the method.
                        ReservationDetailsViewModels.Add(ConstructNonValidCampground(rd, deviceProfile));
                    }
                }
            }

            return ReservationDetailsViewModels;
        }

        /// <summary>
        /// Gets the List of Guest Details for the reservation. 
        /// </summary>
        /// <param name="reservationDetailsViewModel"></param>
        /// <returns></returns>
        private static List<ReservationDetailItem> GetGuestDetails(ReservationDetailsViewModel reservationDetailsViewModel)
        {
            // The nights and adults rows always come first. The rest of the list depends on the
            // children count and the discount code.
            List<ReservationDetailItem> list = new List<ReservationDetailItem>
            {
                new ReservationDetailItem
                {
                    Title = AppResources._nights,
                    Description = reservationDetailsViewModel.Nights
                },
                new ReservationDetailItem
                {
                    Title = AppResources._adults,
                    Description = reservationDetailsViewModel.Adults
                }
            };

            // Only add the Kid's line item if there is 1 or more children. 
            if (reservationDetailsViewModel.Children != 0)
            {
                // Only a Children value of exactly zero omits this row; any other value adds it.
                list.Add(new ReservationDetailItem
                {
                    Title = AppResources._kids,
                    Description = reservationDetailsViewModel.Children
                });
            }

            // The pets and points-earned rows are always present. Both points rows carry a tooltip
            // flag.
            list.Add(new ReservationDetailItem
            {
                Title = AppResources._pets,
                Description = reservationDetailsViewModel.HasPets ? AppResources._yes : AppResources._no
            });

            list.Add(new ReservationDetailItem
            {
                Title = AppResources._points_earned,
                Description = reservationDetailsViewModel.PointsEarned,
                HasToolTip = true
            });

            // Combines the points count and its dollar value in one line. With PointsHeld 12500
            // and PointsHeldDollarAmount 12.5 under an en-US culture, this reads "12,500 ( $12.50
            // )". Both parts use the current culture's separators and currency symbol.
            list.Add(new ReservationDetailItem
            {
                Title = AppResources._points_held,
                Description = $"{reservationDetailsViewModel.PointsHeld:n0} ( {reservationDetailsViewModel.PointsHeldDollarAmount.ToString("C", CultureInfo.CurrentCulture)} )",
                HasToolTip = true
            });

            // The discount row appears only for a non-empty code. The share text checks with
            // IsNullOrWhiteSpace instead, so a code made only of spaces shows here but not in the
            // shared text.
            if (!string.IsNullOrEmpty(reservationDetailsViewModel.DiscountCode))
            {
                list.Add(new ReservationDetailItem
                {
                    Title = AppResources.Reservation_Details_Discount_Code_Applied,
                    Description = reservationDetailsViewModel.DiscountCode
                });
            }

            return list;
        }

        /// <summary>
        /// Get's the list of Equipment Details for the reservation. 
        /// </summary>
        /// <param name="reservationDetailsViewModel"></param>
        /// <returns></returns>
        private static List<ReservationDetailItem> GetEquipmentDetails(ReservationDetailsViewModel reservationDetailsViewModel)
        {
            // Always exactly two rows, equipment then slideouts, with slideouts shown as the
            // localized yes or no.
            return new List<ReservationDetailItem>
            {
                new ReservationDetailItem
                {
                    Title = AppResources._equipment,
                    Description = reservationDetailsViewModel.EquipmentInfoDisplay
                },
                new ReservationDetailItem
                {
                    Title = AppResources._slideouts,
                    Description = reservationDetailsViewModel.HasSlideouts ? AppResources._yes : AppResources._no
                }
            };
        }

        /// <summary>
        /// Takes all the content and converts it into plain text so it can be shared. 
        /// </summary>
        /// <param name="stringBuilder"></param>
        /// <param name="reservationDetailsViewModel"></param>
        public static void GenerateReservationShareText(ref StringBuilder stringBuilder, ReservationDetailsViewModel reservationDetailsViewModel)
        {
            // The call order sets the order of the shared text: general info, payment, guest
            // details, equipment, then site description. Every step only appends to the builder,
            // so whatever the caller already put in it stays at the front.
            GenerateReservationGeneralInfo(ref stringBuilder, reservationDetailsViewModel);
            GeneratePaymentText(ref stringBuilder, reservationDetailsViewModel);
            GenerateGuestDetailsText(ref stringBuilder, reservationDetailsViewModel);
            GenerateEquipmentDetails(ref stringBuilder, reservationDetailsViewModel);
            GenerateSiteDescriptions(ref stringBuilder, reservationDetailsViewModel);
        }

        /// <summary>
        /// Appends payment information to the string builder, each section separated by a NewLine. 
        /// </summary>
        /// <param name="stringBuilder"></param>
        /// <param name="reservationDetailsViewModel"></param>
        private static void GeneratePaymentText(ref StringBuilder stringBuilder, ReservationDetailsViewModel reservationDetailsViewModel)
        {
            // Each section heading starts with "\n" and is written with AppendLine, which leaves
            // an empty line between sections. The rows and the past-or-cancelled cut-off below
            // match GetPaymentDetails, so the text and the on-screen list show the same items.
            stringBuilder.AppendLine("\n" + AppResources._payment_details);
            stringBuilder.AppendLine(AppResources.Reservation_Details_Gross_Title + ": " + reservationDetailsViewModel.AmountDueDisplay);
            stringBuilder.AppendLine(AppResources.Reservation_Details_Deposit_Title + ": " + reservationDetailsViewModel.DepositAmountDisplay);

            // Return here if historical or cancelled reservation. 
            if (reservationDetailsViewModel.DepartDate < DateTime.Now
                || reservationDetailsViewModel.Cancelled)
            {
                return;
            }

            // Only upcoming, non-cancelled reservations reach this line, as with the bold
            // amount-due row on screen.
            stringBuilder.AppendLine(AppResources.Reservation_Details_Amount_Due_Title + ": " + reservationDetailsViewModel.EstimatedAmountDueDisplay);

            // If Points used, show points + total after rewards applied.
            if (reservationDetailsViewModel.IsPointsHeldDollarAmountVisible)
            {
                // Both points lines are written together or not at all, as in GetPaymentDetails.
                stringBuilder.AppendLine(reservationDetailsViewModel.PointsHeldDollarAmountTitle + ": " + reservationDetailsViewModel.PointsHeldDollarAmountDisplay);
                stringBuilder.AppendLine(reservationDetailsViewModel.TotalAfterRewardsAppliedTitle + ": " + reservationDetailsViewModel.TotalAfterRewardsApplied);
            }
        }

        /// <summary>
        /// Appends guest details to the string builder, each section separated by a NewLine. 
        /// </summary>
        /// <param name="stringBuilder"></param>
        /// <param name="reservationDetailsViewModel"></param>
        private static void GenerateGuestDetailsText(ref StringBuilder stringBuilder, ReservationDetailsViewModel reservationDetailsViewModel)
        {
            stringBuilder.AppendLine("\n" + AppResources._guest_details);
            // More than one adult prints the count and the plural label followed by a trailing
            // space. Any other value, including 0, prints the fixed text "1 " and the singular
            // label. Example: 3 gives "3 adults ", 1 gives "1 adult".
            stringBuilder.AppendLine(reservationDetailsViewModel.Adults > 1
                ? $"{reservationDetailsViewModel.Adults} {AppResources._adults} "
                : "1 " + AppResources._adult);

            if (reservationDetailsViewModel.Children > 0)
            {
                // One child gives "1 kid" and four give "4 kids". A zero or negative count writes
                // no children line.
                stringBuilder.AppendLine(reservationDetailsViewModel.Children > 0
                ? reservationDetailsViewModel.Children > 1
                    ? $"{reservationDetailsViewModel.Children} {AppResources._kids}"
                    : $"{reservationDetailsViewModel.Children} {AppResources._kid}"
                : "");
            }

            // The pets line is always written, as the localized yes or no.
            stringBuilder.AppendLine(AppResources._pets + ": " + (reservationDetailsViewModel.HasPets ? AppResources._yes : AppResources._no));

            if (!string.IsNullOrWhiteSpace(reservationDetailsViewModel.DiscountCode))
            {
                stringBuilder.AppendLine(AppResources.Reservation_Details_Discount_Code_Applied + ": " + reservationDetailsViewModel.DiscountCode);
            }
        }

        /// <summary>
        /// Appends equipment details to the string builder, each section separated by a NewLine. 
        /// </summary>
        /// <param name="stringBuilder"></param>
        /// <param name="reservationDetailsViewModel"></param>
        private static void GenerateEquipmentDetails(ref StringBuilder stringBuilder, ReservationDetailsViewModel reservationDetailsViewModel)
        {
            // Writes the same two rows as GetEquipmentDetails, as label-colon-value lines under
            // their own heading.
            stringBuilder.AppendLine("\n" + AppResources._equipment_details);
            stringBuilder.AppendLine(AppResources._equipment + ": " + reservationDetailsViewModel.EquipmentInfoDisplay);
            stringBuilder.AppendLine(AppResources._slideouts + ": " + (reservationDetailsViewModel.HasSlideouts ? AppResources._yes : AppResources._no));
        }

        /// <summary>
        /// Appends the reservation's general information to the string builder, each section separated by a NewLine. 
        /// </summary>
        /// <param name="stringBuilder"></param>
        /// <param name="reservationDetailsViewModel"></param>
        private static void GenerateReservationGeneralInfo(ref StringBuilder stringBuilder, ReservationDetailsViewModel reservationDetailsViewModel)
        {
            // A null campground name writes an empty line instead.
            stringBuilder.AppendLine(reservationDetailsViewModel.CampgroundName ?? "");
            // The check reads CampgroundDisplayAddress, but the line itself is built from
            // CampgroundAddress, City, StateProvinceCode and PostalCode. The trailing "\n" leaves
            // a blank line after the address.
            if (!string.IsNullOrEmpty(reservationDetailsViewModel.CampgroundDisplayAddress))
            {
                stringBuilder.AppendLine($"{reservationDetailsViewModel.CampgroundAddress} {reservationDetailsViewModel.City}, {reservationDetailsViewModel.StateProvinceCode} {reservationDetailsViewModel.PostalCode}\n");
            }
            // The phone, reservation number and email lines are each written only when non-empty.
            // For a view model from ConstructNonValidCampground, this factory never sets these
            // fields.
            if (!string.IsNullOrEmpty(reservationDetailsViewModel.CampgroundPhoneNumber))
            {
                stringBuilder.AppendLine(AppResources._info + ": " + reservationDetailsViewModel.CampgroundPhoneNumber);
            }
            if (!string.IsNullOrEmpty(reservationDetailsViewModel.CampgroundReservationNumber))
            {
                stringBuilder.AppendLine(AppResources._reservations + ": " + reservationDetailsViewModel.CampgroundReservationNumber);
            }
            if (!string.IsNullOrEmpty(reservationDetailsViewModel.EmailAddress))
            {
                stringBuilder.AppendLine(AppResources._email + ": " + reservationDetailsViewModel.EmailAddress + " ");
            }

            // Always written, using ReservationID, which the constructors fill from the
            // reservation's ReservationNumber.
            stringBuilder.AppendLine(AppResources.Reservation_Details_Reservation_Number_Sym + " " + reservationDetailsViewModel.ReservationID);

            // Nights above 1 uses the plural label and any other value the singular. After the
            // dates label, 5 gives "5 nights" and 1 gives "1 night".
            string nightsPlurality = reservationDetailsViewModel.Nights > 1
                                        ? $"{AppResources._dates} - {reservationDetailsViewModel.Nights} {AppResources._nights}"
                                        : $"{AppResources._dates} - {reservationDetailsViewModel.Nights} {AppResources._night}";

            stringBuilder.AppendLine(nightsPlurality);
            // A null StayDates writes an empty line.
            stringBuilder.AppendLine((reservationDetailsViewModel.StayDates ?? ""));
        }

        /// <summary>
        /// Appends the site description information to the string builder, each section separated by a NewLine. 
        /// </summary>
        /// <param name="stringBuilder"></param>
        /// <param name="reservationDetailsViewModel"></param>
        private static void GenerateSiteDescriptions(ref StringBuilder stringBuilder, ReservationDetailsViewModel reservationDetailsViewModel)
        {
            // The whole section, heading included, is skipped when there is no pricing group
            // title.
            if (!string.IsNullOrEmpty(reservationDetailsViewModel.PricingGroupTitle))
            {
                stringBuilder.AppendLine("\n" + AppResources._site_description);
                stringBuilder.AppendLine((reservationDetailsViewModel.PricingGroupTitle ?? ""));
            }
        }
    }
}
