/*
 * View model behind a reservation card and its details popup. It holds reservation, campground,
 * equipment and payment values that other code assigns, and turns them into display strings,
 * currency amounts and an image URL. Tapping the card pushes a ReservationDetailsPopup given this
 * same instance, so string keys from the popup's buttons come back through ButtonTappedCommand to
 * ButtonsTapped. Each action runs on the main thread behind its own busy flag, so repeat taps
 * during an await are dropped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Input;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Factories;
using Renvedor.MobileApplicationV3.Models.Objects.Reservations;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.Views.Campground;
using Renvedor.MobileApplicationV3.Views.Default;
using Renvedor.MobileApplicationV3.Views.Reservations;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class ReservationDetailsViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing value for CampgroundID, which keeps only the text before the first hyphen.
        /// </summary>
        private string _campgroundId;

        #region Private Variables

        /// <summary>
        /// Shared by both the "campground" and "close" actions, so only one of those navigations
        /// runs at a time.
        /// </summary>
        private bool isBusyNavigating;
        private bool IsEmailTappedBusy;
        /// <summary>
        /// Public, unlike the other busy flags, but it is used the same way: set while the rewards
        /// link is opening.
        /// </summary>
        public bool IsToolTipBusy;
        private bool IsExpressArrivalTappedBusy;
        private bool IsPhoneNumberTapBusy;
        private bool IsShareTappedBusy;
        private bool IsCardTappedBusy;

        #endregion

        #region Commands

        public ICommand CardTappedCommand { get; }
        public ICommand ButtonTappedCommand { get; }

        #endregion

        #region Data Collections

        public ObservableCollection<ReservationDetailItem> EquipmentDetails { get; set; }
        public ObservableCollection<ReservationDetailItem> GuestDetails { get; set; }
        public ObservableCollection<ReservationDetailItem> PaymentDetails { get; set; }
        #endregion

        /// <summary>
        /// The collections are created empty here, so bindings see an empty list rather than null
        /// until items are added.
        /// </summary>
        public ReservationDetailsViewModel()
        {
            CardTappedCommand = new Command(CardTapped);
            ButtonTappedCommand = new Command<string>(ButtonsTapped);

            GuestDetails = new ObservableCollection<ReservationDetailItem>();
            EquipmentDetails = new ObservableCollection<ReservationDetailItem>();
            PaymentDetails = new ObservableCollection<ReservationDetailItem>();
        }

        public int ID { get; set; }
        public string ReservationID { get; set; }
        public string CampgroundName { get; set; }
        public DateTime ArrivalDate { get; set; }
        public DateTime DepartDate { get; set; }
        public int Nights { get; set; }
        public string Status { get; set; }
        public int Adults { get; set; }
        public int Children { get; set; }
        public string ExternalRef { get; set; }
        public int PointsEarned { get; set; }
        public int PointsHeld { get; set; }
        public double PointsHeldDollarAmount { get; set; }
        public string CampgroundImage { get; set; }
        public string DefaultImage { get; set; }
        public bool Cancelled { get; set; }
        public string Site { get; set; }

        public int PhotoMaxWidth { get; internal set; }

        public string CampgroundAddress { get; set; }
        public string CampgroundPhoneNumber { get; set; }

        public bool IsValidCampground { get; set; }
        public ExpressArrival ExpressArrival { get; set; }

        public DateTime CreationDate { get; set; }
        public int ReservationId { get; set; }
        public string RewardsAmount { get; set; }
        public string StayDates => DatesDisplay;
        public Campground.SegmentationTypes Segmentation { get; set; }
        public double DepositAmount { get; set; }
        public double AmountDue { get; set; }
        public string EquipmentType { get; set; }
        public bool HasPets { get; set; }
        public bool HasSlideouts { get; set; }
        public string PricingGroupId { get; set; }
        public string EquipmentTypeDisplayText => EquipmentType;
        public string PricingGroupTitle { get; set; }
        public string PricingGroupDescription { get; set; }
        public string PricingGroupPhoto { get; set; }
        public double TotalDiscountsAmount { get; set; }
        public string City { get; set; }
        public string StateProvinceCode { get; set; }
        public string PostalCode { get; set; }
        public string EmailAddress { get; set; }
        public int EquipmentLength { get; set; }
        public string DiscountCode { get; set; }
        public double GrossRegistrationAmount { get; set; }
        public double NetRegistrationAmount { get; set; }
        public double PaymentAmount { get; set; }
        public string HeldBy { get; set; }
        public string CountryCurrencyCode { get; set; }
        public string CampgroundReservationNumber { get; set; }
        /// <summary>
        /// Splits the comma-separated DiscountCode and trims each part, e.g. "V, ABC" gives ["V",
        /// "ABC"]; null or empty gives an empty list, and "A,,B" keeps an empty middle entry.
        /// </summary>
        public List<string> DiscountCodes
        {
            get
            {
                if (string.IsNullOrEmpty(this.DiscountCode))
                {
                    return new List<string>();
                }

                return this.DiscountCode.Split(',').Select(x => x.Trim()).ToList();
            }
        }
        public bool IsDiscountApplied
        {
            get
            {
                if (this.DiscountCodes?.Any() ?? false)
                {
                    // True only when some code equals "V" or "*V" in any case, e.g. "abc, *v"
                    // gives true and "VIP" gives false.
                    return this.DiscountCodes?.FirstOrDefault(x => x.Equals("V", StringComparison.OrdinalIgnoreCase) || x.Equals("*V", StringComparison.OrdinalIgnoreCase)) != null;
                }
                return false;
            }
        }
        /// <summary>
        /// Can go negative when more was paid than is due, e.g. AmountDue 250 and PaymentAmount 300
        /// give -50.
        /// </summary>
        public double EstimatedAmountDue => this.AmountDue - this.PaymentAmount;
        /// <summary>
        /// Compares against the device's local current time, so the estimate is hidden once
        /// departure has passed.
        /// </summary>
        public bool IsEstimatedAmountDueDisplayVisible => this.DepartDate > DateTime.Now;
        /// <summary>
        /// The "C" format takes its symbol from the current culture, not from CountryCurrencyCode,
        /// e.g. "CAD" and 150 in en-US show "CAD $150.00".
        /// </summary>
        public string EstimatedAmountDueDisplay => this.CountryCurrencyCode + " " + this.EstimatedAmountDue.ToString("C", CultureInfo.CurrentCulture);
        public string AmountDueDisplay => this.AmountDue.ToString("C", CultureInfo.CurrentCulture);
        public string DepositAmountDisplay => "- " + this.DepositAmount.ToString("C", CultureInfo.CurrentCulture);
        public string GrossRegistrationAmountDisplay => this.GrossRegistrationAmount.ToString("C", CultureInfo.CurrentCulture);
        public string TotalAfterRewardsAppliedTitle => AppResources.Reservation_Details_Total_After_Rewards_Title;
        /// <summary>
        /// Subtracts the dollar value of held points from the estimate, e.g. AmountDue 250,
        /// PaymentAmount 100 and PointsHeldDollarAmount 20 give 130 after the currency code.
        /// </summary>
        public string TotalAfterRewardsApplied => this.CountryCurrencyCode + " " + (this.EstimatedAmountDue - this.PointsHeldDollarAmount).ToString("C", CultureInfo.CurrentCulture);
        /// <summary>
        /// The n0 format adds group separators and drops decimals, e.g. 12500 points show as
        /// "(12,500)" in en-US.
        /// </summary>
        public string PointsHeldDollarAmountTitle => $"{AppResources.Reservation_Details_Points_Held_Dollar_Amount_Title} ({this.PointsHeld:n0})";
        public string PointsHeldDollarAmountDisplay => "- " + this.PointsHeldDollarAmount.ToString("C", CultureInfo.CurrentCulture);
        public bool IsPointsHeldDollarAmountVisible => this.PointsHeldDollarAmount > 0;
        public string DiscountAmountDisplay => "- " + this.TotalDiscountsAmount.ToString("C", CultureInfo.CurrentCulture);
        public string EquipmentInfoDisplay
        {
            get
            {
                string result;
                // A length of zero or less shows only the type; e.g. "Travel Trailer" with 30
                // gives "Travel Trailer, 30 ft.", and a null type with no length gives "".
                if (this.EquipmentLength > 0)
                {
                    result = $"{this.EquipmentType}, {this.EquipmentLength} ft.";
                }
                else
                {
                    result = this.EquipmentType ?? "";
                }
                return result;
            }
        }
        public string CampgroundDisplayAddress
        {
            get
            {
                // Returns null for an invalid campground so nothing is shown; otherwise null parts
                // concatenate as empty text, with the separators still present.
                if (!this.IsValidCampground)
                {
                    return null;
                }
                return this.CampgroundAddress +
                           " " + this.City + ", " + this.StateProvinceCode + " " + this.PostalCode;
            }
        }
        /// <summary>
        /// Both dates use the current culture's names: abbreviated weekday with a period,
        /// abbreviated month, two-digit day and four-digit year.
        /// </summary>
        public string DatesDisplay => $"{this.ArrivalDate:ddd., MMM dd, yyyy} - {this.DepartDate:ddd., MMM dd, yyyy}";
        public string NightsDisplayString
        {
            get
            {
                // Only exactly 1 takes the singular resource; 0 and every other count use the
                // plural.
                if (this.Nights != 1)
                {
                    return $"{this.Nights} {AppResources._nights}:";
                }
                return $"{this.Nights} {AppResources._night}:";
            }
        }

        public string PhotoDisplayUrl
        {
            get
            {
                // Image priority: pricing group photo first, then the bundled placeholder, then
                // DefaultImage ahead of CampgroundImage; server images get a width from
                // PhotoMaxWidth and a fixed quality of 60.
                if (!string.IsNullOrEmpty(this.PricingGroupPhoto))
                {
                    return AppSettings.BaseImageUrl + this.PricingGroupPhoto + "?width=" + this.PhotoMaxWidth + "&quality=60&cache=yes";
                }

                // && binds tighter than ||, so the placeholder is returned when both images are
                // empty, or when either one equals the placeholder name even if the other is set.
                if (string.IsNullOrEmpty(this.DefaultImage) &&
                    string.IsNullOrEmpty(this.CampgroundImage) ||
                    this.CampgroundImage == "nophoto_renvedor_logo.png" || this.DefaultImage == "nophoto_renvedor_logo.png")
                {
                    return "nophoto_renvedor_logo.png";
                }

                var imageUrl = string.IsNullOrEmpty(this.DefaultImage) ? this.CampgroundImage : this.DefaultImage;
                return AppSettings.BaseImageUrl + imageUrl + "?width=" + this.PhotoMaxWidth + "&quality=60&cache=yes";
            }
        }

        public string CampgroundID
        {
            get => this._campgroundId;
            set
            {
                // "123-abc" becomes "123"; null and values without a hyphen are stored as given;
                // the "campground" action later converts this text with Convert.ToInt32.
                if (value != null && value.Contains("-"))
                {
                    this._campgroundId = value.Substring(0, value.IndexOf("-"));
                }
                else
                {
                    this._campgroundId = value;
                }
            }
        }

        /// <summary>
        /// Maps a button key from the view to an action; null and unrecognised keys do nothing.
        /// </summary>
        private void ButtonsTapped(string obj)
        {
            string str = obj;
            string buttonType = str;
            if (buttonType != null)
            {
                switch (buttonType)
                {
                    case "campground":
                        // The popup is dismissed first, then the campground HomePage is pushed
                        // onto the FlyoutPage's detail stack; the cast expects MainPage to be a
                        // FlyoutPage.
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            if (this.isBusyNavigating)
                            {
                                return;
                            }
                            isBusyNavigating = true;
                            await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PopPopupAsync();
                            await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new Views.Campground.HomePage(Convert.ToInt32(this.CampgroundID)));
                            isBusyNavigating = false;
                        });
                        return;
                    case "share":
                        this.ShareTapped();
                        break;
                    case "close":
                        // Only dismisses the popup, using the same navigation flag as the
                        // campground action.
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            if (this.isBusyNavigating)
                            {
                                return;
                            }
                            isBusyNavigating = true;
                            await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PopPopupAsync();
                            isBusyNavigating = false;
                        });
                        break;
                    case "campgroundPhoneNumber":
                        this.PhoneNumberTap(this.CampgroundPhoneNumber);
                        break;
                    case "campgroundReservationPhoneNumber":
                        this.PhoneNumberTap(this.CampgroundReservationNumber);
                        break;
                    case "express":
                        this.ExpressArrivalTapped();
                        break;
                    case "rewards":
                        this.ToolTipTapped();
                        break;
                    case "email":
                        this.EmailTapped();
                        break;
                }
            }
        }

        private void EmailTapped()
        {
            // The busy flag is cleared after both success and the error alerts, since each catch
            // completes normally.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                if (this.IsEmailTappedBusy)
                {
                    return;
                }

                IsEmailTappedBusy = true;
                try
                {
                    // Opens a blank message addressed only to EmailAddress.
                    await Email.ComposeAsync(new EmailMessage
                    {
                        Subject = "",
                        Body = "",
                        To = new List<string> { this.EmailAddress }
                    });
                }
                catch (FeatureNotSupportedException ex)
                {
                    // Raised when the device has no mail support; any other failure falls through
                    // to the generic message below.
                    await Application.Current.MainPage.DisplayAlert(AppResources._Sorry,
                        AppResources.Email_Not_Supported_Error, AppResources._close);
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources._Sorry,
                        AppResources.Email_Error_Occurred_Message, AppResources._close);
                }

                IsEmailTappedBusy = false;
            });
        }
        private void ToolTipTapped()
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                if (this.IsToolTipBusy)
                {
                    return;
                }
                IsToolTipBusy = true;
                // Opens the rewards FAQ link in the system preferred browser mode.
                await Browser.OpenAsync(AppSettings.RewardsFAQLink, new BrowserLaunchOptions { LaunchMode = BrowserLaunchMode.SystemPreferred });
                IsToolTipBusy = false;
            });
        }
        private void ExpressArrivalTapped()
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                if (this.IsExpressArrivalTappedBusy)
                {
                    return;
                }
                IsExpressArrivalTappedBusy = true;
                // Opens nothing unless ExpressArrival exists and IsAvailable is true; the flag is
                // still cleared either way.
                if (this.ExpressArrival?.IsAvailable ?? false)
                {
                    // Fills format placeholders 0 to 4 with alias, reservation id, the URL-encoded
                    // short date in the current culture, the URL-encoded last name and the
                    // security key.
                    await Browser.OpenAsync(
                        string.Format(AppSettings.ExpressArrivalUrl, ExpressArrival.CampgroundAlias, ExpressArrival.ReservationID, WebUtility.UrlEncode(ExpressArrival.ArrivalDate.ToShortDateString()), WebUtility.UrlEncode(ExpressArrival.LastName), ExpressArrival.SecurityKey),
                        BrowserLaunchMode.SystemPreferred);
                }
                IsExpressArrivalTappedBusy = false;
            });
        }
        private void PhoneNumberTap(string phoneNumber)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // A blank number returns before the busy flag is set, so no alert is shown and
                // later taps are not blocked.
                if (string.IsNullOrWhiteSpace(phoneNumber))
                {
                    return;
                }
                if (this.IsPhoneNumberTapBusy)
                {
                    return;
                }

                IsPhoneNumberTapBusy = true;
                try
                {
                    // PhoneDialer.Open is synchronous, so the catches below map its exceptions to
                    // specific alerts, with a generic alert last.
                    PhoneDialer.Open(phoneNumber);
                }
                catch (ArgumentNullException)
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources._Sorry, AppResources.Phone_Empty_Error_Message, AppResources._close);
                }
                catch (FeatureNotSupportedException)
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources._Sorry, AppResources.Phone_Dialer_Not_Supported_Message, AppResources._close);
                }
                catch (Exception)
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources._Sorry, AppResources.Phone_Other_Error_Message, AppResources._close);
                }
                IsPhoneNumberTapBusy = false;
            });

        }
        private void ShareTapped()
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                if (this.IsShareTappedBusy)
                {
                    return;
                }
                IsShareTappedBusy = true;
                var sb = new StringBuilder();
                // The factory appends the share text into the builder passed by ref, reading
                // values from this instance.
                ReservationDetailsViewModelFactory.GenerateReservationShareText(ref sb, this);

                // The share sheet title is the campground name, the details title resource and a
                // closing period.
                await Share.RequestAsync(new ShareTextRequest
                {
                    Title = this.CampgroundName + " " + AppResources.Reservation_Details_Title + ".",
                    Text = sb.ToString()
                });
                IsShareTappedBusy = false;

            });
        }
        private void CardTapped()
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                if (this.IsCardTappedBusy)
                {
                    return;
                }
                IsCardTappedBusy = true;
                // No popup without a ReservationID; the popup gets this instance, so its button
                // taps reach ButtonsTapped here.
                if (this.ReservationID != null)
                {
                    await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushPopupAsync(new ReservationDetailsPopup(this));
                }
                IsCardTappedBusy = false;
            });
        }
    }
}
