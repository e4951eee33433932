/*
 * Maps hot deals between the HotDeal model and HotDealViewModel in both directions. Construct
 * copies the model's fields and adds display values taken from the campground and the device
 * profile, while Deconstruct copies the shared fields back. Both return null for a null input.
 */
using System;
using System.Linq;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.ViewModels;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    /// <summary>
    /// Hot deal view model factory.
    /// </summary>
    public static class HotDealViewModelFactory
    {
        /// <summary>
        /// Constructs HotDealViewModel from HotDeal object.
        /// </summary>
        /// <param name="hHotDeal">HotDeal.</param>
        /// <param name="campground">Campground.</param>
        /// <param name="deviceProfile">Device profile.</param>
        /// <returns>Hot deal view model.</returns>
        public static HotDealViewModel Construct(HotDeal hHotDeal, Campground campground, DeviceProfile deviceProfile)
        {
            // A null hot deal returns before campground or deviceProfile are touched, so those may
            // be null in that case.
            if (hHotDeal == null)
            {
                return null;
            }

            // campground must not be null, because its CampgroundID is dereferenced and converted
            // to a string; this replaces any CampgroundId on the hot deal, while Alias still comes
            // from the hot deal. PlainDescription is Description passed through
            // Utilities.RemoveHtmlTags, and PhotoMaxWidth is the per-device width from
            // PhotoHelper.
            var hotDeal = new HotDealViewModel
            {
                HotDealID = hHotDeal.HotDealID,
                Code = hHotDeal.Code,
                Title = hHotDeal.Title,
                Description = hHotDeal.Description,
                PlainDescription = Renvedor.MobileApplicationV3.Helpers.Utilities.RemoveHtmlTags(hHotDeal.Description),
                ValidStartDate = hHotDeal.ValidStartDate,
                ValidEndDate = hHotDeal.ValidEndDate,
                DisplayStartDate = hHotDeal.DisplayStartDate,
                DisplayEndDate = hHotDeal.DisplayEndDate,
                Public = hHotDeal.Public,
                Terms = hHotDeal.Terms,
                OrderNum = hHotDeal.OrderNum,
                Source = hHotDeal.Source,
                Photo = hHotDeal.Photo,
                SiteType = hHotDeal.SiteType,
                SiteCategory = hHotDeal.SiteCategory,
                VkrRequired = hHotDeal.VkrRequired,
                KidsFree = hHotDeal.KidsFree,
                CampgroundId = Convert.ToString(campground.CampgroundID),
                Alias = hHotDeal.Alias,
                PhotoMaxWidth = PhotoHelper.GetPhotoRequestMaxWidth(deviceProfile),
            };

            return hotDeal;
        }

        /// <summary>
        /// Deconstructs HotDealViewModel to HotDeal object.
        /// </summary>
        /// <param name="hHotDealViewModel">HotDealViewModel.</param>
        /// <returns>Hot deal.</returns>
        public static HotDeal Deconstruct(HotDealViewModel hHotDealViewModel)
        {
            if (hHotDealViewModel == null)
            {
                return null;
            }

            // Only fields common to both types are copied back; PlainDescription, CampgroundId,
            // Alias and PhotoMaxWidth are not, so a HotDeal passed through Construct and then
            // Deconstruct comes back without its CampgroundId and Alias.
            var hotDeal = new HotDeal
            {
                // id
                HotDealID = hHotDealViewModel.HotDealID,
                Code = hHotDealViewModel.Code,
                Title = hHotDealViewModel.Title,
                Description = hHotDealViewModel.Description,
                ValidStartDate = hHotDealViewModel.ValidStartDate,
                ValidEndDate = hHotDealViewModel.ValidEndDate,
                DisplayStartDate = hHotDealViewModel.DisplayStartDate,
                DisplayEndDate = hHotDealViewModel.DisplayEndDate,
                Public = hHotDealViewModel.Public,
                Terms = hHotDealViewModel.Terms,
                OrderNum = hHotDealViewModel.OrderNum,
                Source = hHotDealViewModel.Source,
                Photo = hHotDealViewModel.Photo,
                SiteType = hHotDealViewModel.SiteType,
                SiteCategory = hHotDealViewModel.SiteCategory,
                VkrRequired = hHotDealViewModel.VkrRequired,
                KidsFree = hHotDealViewModel.KidsFree,
            };

            return hotDeal;
        }
    }
}
