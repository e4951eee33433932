/*
 * Holds one hot deal for display and acting on it. Two commands, created in the constructor, open
 * either a modal reservation page for the deal's campground and code or a pushed deal-detail page.
 * Derived properties build the photo address, test whether the deal is national, format its
 * validity dates and delegate the active and display checks to HotDealsBLL. Navigation is
 * dispatched to the main thread, so the commands can be run from any thread.
 */
using Renvedor.MobileApplicationV3.Models;
using System;
using System.Globalization;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class HotDealViewModel
    {
        #region Commands
        /// <summary>
        /// Both commands are parameterless and are bound by the view; they run HotDealClicked and
        /// MoreClicked.
        /// </summary>
        public ICommand HotDealClickedCommand { get; }
        public ICommand LearnMoreClickedCommand { get; }
        #endregion

        public HotDealViewModel()
        {
            //Commands
            HotDealClickedCommand = new Command(HotDealClicked);
            LearnMoreClickedCommand = new Command(MoreClicked);
        }

        #region Base Properties
        public string HotDealID { get; set; }

        public string Code { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public DateTime ValidStartDate { get; set; }

        public DateTime ValidEndDate { get; set; }

        public DateTime DisplayStartDate { get; set; }

        public DateTime DisplayEndDate { get; set; }

        public bool Public { get; set; }

        public string Terms { get; set; }

        public int OrderNum { get; set; }
        #endregion

        public HotDeal.Sources Source { get; set; }

        public string Photo { get; set; }

        public string SiteType { get; set; }

        public string SiteCategory { get; set; }

        public bool VkrRequired { get; set; }

        public bool KidsFree { get; set; }

        public string CampgroundId { get; set; }

        public string Alias { get; set; }

        public int PhotoMaxWidth { get; set; }

        public string PhotoUrl
        {
            get
            {
                if (!string.IsNullOrEmpty(this.Photo))
                {
                    // Builds the image address from the shared base URL, width-limited with
                    // quality 60; with no photo, a local placeholder image name is returned
                    // instead.
                    return $"{AppSettings.BaseImageUrl}{this.Photo}?width={PhotoMaxWidth}&quality=60&cache=yes";
                }
                
                return "nophoto_hotdeal";
            }
        }

        public bool HotDealActive
        {
            get
            {
                // Active means within the valid date range as judged by HotDealsBLL.
                return HotDealsBLL.IsHotDealActive(this.ValidStartDate, this.ValidEndDate);
            }
        }

        public bool DisplayHotDeal
        {
            get
            {
                // Display visibility also weighs the Public flag and the display window.
                return HotDealsBLL.DisplayHotDeal(this.Public, this.DisplayStartDate, this.DisplayEndDate, this.ValidEndDate);
            }
        }

        public bool IsNationalHotDeal
        {
            get
            {
                // True for any code that begins with an asterisk; Code must not be null, or
                // StartsWith throws.
                return this.Code.StartsWith("*") || this.Code == "*9" || this.Code == "*V";
            }
        }

        public string ValidDateRange
        {
            get
            {
                string result = "";

                //This deal has been listed by an administrator, but no date range is selected
                if (this.ValidStartDate.Date.Equals(new DateTime(2000, 1, 1).Date)) { }

                //This deal is active just for 1 day
                else if (this.ValidStartDate.Date.Equals(this.ValidEndDate.Date))
                {
                    // Only the date parts are compared, so a start and end on the same day give
                    // one date, for example a single "Month d, yyyy" string.
                    result = ValidStartDate.ToString("MMMM d, yyyy", new CultureInfo("en-US"));
                }
                else
                {
                    // Dates always use en-US month names, whatever the device culture, joined by "
                    // - ".
                    result = ValidStartDate.ToString("MMMM d, yyyy", new CultureInfo("en-US")) + " - " + ValidEndDate.ToString("MMMM d, yyyy", new CultureInfo("en-US"));
                }

                return result;
            }
        }

        public string PlainDescription { get; set; }

        public void HotDealClicked()
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // CampgroundId is parsed with Convert.ToInt32: null gives 0 and non-numeric text
                // throws inside the dispatched action.
                await Application.Current.MainPage.Navigation.PushModalAsync(new Views.Campground.ReservePage(Convert.ToInt32(this.CampgroundId), this.Code));
            });
        }

        public void MoreClicked()
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // Requires the main page to be a FlyoutPage; the detail page is pushed onto its
                // Detail stack and receives this deal.
                await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new Views.Campground.DealsDetailPage(this));
            });
        }
    }
}
