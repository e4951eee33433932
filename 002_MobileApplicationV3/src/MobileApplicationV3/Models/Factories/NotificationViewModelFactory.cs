/*
 * Turns a stored notification into its view model by copying its fields, attaching a campground
 * photo found by ID in a supplied list, and choosing the delete button's corner radius from the
 * device width. A null notification gives null.
 */
using System;
using System.Collections.Generic;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.ViewModels;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    public static class NotificationViewModelFactory
    {
        public static NotificationViewModel Construct(Notification notification, List<Campground> campgrounds, int requestPhotoMaxWidth = 640)
        {
            if (notification == null)
            {
                return null;
            }

            // The photo is looked up only when CampgroundID is positive, so 0 skips the search.
            // requestPhotoMaxWidth defaults to 640 and is passed through unchanged.
            return new NotificationViewModel
            {
                AlertID = notification.AlertID,
                CampgroundID = notification.CampgroundID,
                Data = notification.Data,
                DateAdded = notification.DateAdded,
                DateViewed = notification.DateViewed,
                DeepLink = notification.DeepLink,
                ID = notification.ID,
                Photo = notification.CampgroundID > 0 ? GetCampgroundPhoto(notification.CampgroundID, campgrounds) : null,
                Message = notification.Message,
                NotificationType = (NotificationViewModel.NotificationTypes)notification.NotificationType,
                Status = (NotificationViewModel.StatusTypes)notification.Status,
                Title = notification.Title,
                UpdateType = (NotificationViewModel.UpdateTypes)notification.UpdateType,
                VkrAccountNumber = notification.VkrAccountNumber,
                PhotoMaxWidth = requestPhotoMaxWidth,
                DeleteButtonCornerRadius = GetDeleteButtonCornerRadius()
            };
        }

        private static string GetCampgroundPhoto(int campgroundID, List<Campground> campgrounds)
        {
            // A null list gives no photo, and the first campground whose ID matches is the one
            // used.
            var campground = campgrounds?.Find(x => Convert.ToInt32(x.CampgroundID) == campgroundID);

            if (campground != null)
            {
                // DefaultImage is preferred. A null or empty one falls back to CampgroundImage,
                // which may itself be empty.
                if (!string.IsNullOrEmpty(campground.DefaultImage)) return campground.DefaultImage;
                return campground.CampgroundImage;
            }

            return null;
        }

        public static int GetDeleteButtonCornerRadius()
        {
            // Devices with a small width get a radius of 16, and all others get 20.
            if (AccessibilityHelper.IsSmallDeviceWidth)
            {
                return 16;
            }

            return 20;
        }

    }
}
