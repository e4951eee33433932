/*
 * Static helpers for campground screens. They format an event's date and time range into one
 * display string, size photo containers, and pick a pixel height bucket for images. They also
 * decide from the content profile and stored preferences whether a stale-content prompt is due,
 * and build share URLs ending in a slug made from a title and id. The photo methods chain:
 * GetPhotoContainerHeight's result feeds GetDisplayPhotoHeight.
 */
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Objects.Preferences;
using Renvedor.MobileApplicationV3.Resx;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Helpers
{
    public class CampgroundHelper
    {

        /// <summary>
        /// Both StartDateTime and EndDateTime must have values, because reading Value on an empty
        /// nullable throws InvalidOperationException.
        /// </summary>
        public static string FormatEventDate(Event eEvent)
        {
            String strDate = String.Empty;
            String strTime = String.Empty;
            String strReturn = String.Empty;

            strDate = eEvent.StartDateTime.Value.ToString("MMM d");

            // For a multi-day event in one month only the end day is appended ("Mar 3 - 5");
            // across months the end month and day are appended ("Mar 30 - Apr 2"). The year is
            // then added, or, when the years differ, the whole date is rebuilt with both years.
            if (eEvent.EndDateTime.Value.Date > eEvent.StartDateTime.Value.Date)
            {
                if (eEvent.EndDateTime.Value.Month == eEvent.StartDateTime.Value.Month)
                {
                    strDate += String.Format(" - {0}", eEvent.EndDateTime.Value.Day);
                }
                else
                {
                    strDate += String.Format(" - {0}", eEvent.EndDateTime.Value.ToString("MMM d"));
                }

                if (eEvent.StartDateTime.Value.Year == eEvent.EndDateTime.Value.Year)
                {
                    strDate += String.Format(", {0}", eEvent.StartDateTime.Value.Year);
                }
                else
                {
                    strDate = String.Format("{0} - {1} ", eEvent.StartDateTime.Value.ToString("MMM d, yyyy"),
                        eEvent.EndDateTime.Value.ToString("MMM d, yyyy"));
                }
            }
            else if (eEvent.StartDateTime.Value.Date == eEvent.StartDateTime.Value.Date)
            {
                strDate += String.Format(", {0}", eEvent.StartDateTime.Value.Year);
            }

            // Times on the hour show the hour alone and other times show hour and minutes, so in
            // an English culture 9:00 AM becomes "9am" and 9:30 PM becomes "9:30pm" after
            // lowercasing. An end time is added only when it is later in the day than the start.
            if (eEvent.HasStartTime || eEvent.HasEndTime)
            {
                strTime = eEvent.StartDateTime.Value.ToString("htt");
                if (eEvent.StartDateTime.Value.Minute > 0)
                {
                    strTime = eEvent.StartDateTime.Value.ToString("h:mmtt");
                }

                if (eEvent.HasEndTime)
                {
                    if (eEvent.EndDateTime.Value.TimeOfDay > eEvent.StartDateTime.Value.TimeOfDay)
                    {
                        strTime += String.Format(" - {0}", eEvent.EndDateTime.Value.ToString(eEvent.EndDateTime.Value.Minute > 0 ? "h:mmtt" : "htt"));
                    }
                }

                strTime = strTime.ToLower();
            }

            // The Recurring value is converted by name to RecurringTypes, and its label from
            // Event.Recurrings either prefixes the time as "label @ time" or stands alone.
            // Enum.Parse throws when the name matches no member.
            if (eEvent.Recurring != null)
            {                
                if (strTime != string.Empty)
                {
                    strTime = string.Format("{0} @ {1}", Event.Recurrings[(Event.RecurringTypes)Enum.Parse(typeof(Event.RecurringTypes), eEvent.Recurring.ToString())], strTime);
                }
                else
                {
                    strTime = Event.Recurrings[(Event.RecurringTypes)Enum.Parse(typeof(Event.RecurringTypes), eEvent.Recurring.ToString())];
                }
            }
            strReturn = strDate + (!string.IsNullOrEmpty(strTime) ? string.Format(", {0}", strTime) : "");
            return strReturn;
        }

        internal static int GetPhotoContainerHeight(double pageStackWidth)
        {
            // Half the width, truncated, so a width of 375 gives 187.
            int newHeight = (int)(pageStackWidth / 2);
            return newHeight;
        }

        /// <summary>
        /// Pass in the height from GetPhotoContainerHeight()
        /// </summary>
        internal static int GetDisplayPhotoHeight(int photoContainerHeight)
        {
            int retVal = 0;
            // Converts the container height to physical pixels and rounds up to 320, 640 or 1280,
            // so 187 at density 3 is 561, which selects 640.
            int screenHeight = (int)(photoContainerHeight * DeviceDisplay.MainDisplayInfo.Density);

            if (screenHeight <= 320)
            {
                retVal = 320;
            }
            else if (screenHeight <= 640)
            {
                retVal = 640;
            }
            else
            {
                retVal = 1280;
            }
            return retVal;
        }

        /// <summary>
        /// Returns null when no prompt is due. A prompt needs content that is not currently
        /// updating and was last updated more than daysUntilOutOfDate days ago. showAlways bypasses
        /// both checks and the once-a-day limit.
        /// </summary>
        internal static async Task<PromptItem> GetContentUpdatePrompt(int daysUntilOutOfDate = 7, bool showAlways = false)
        {
            PromptItem contentUpdatePromptItem = null;
            ContentProfile profile = RenvedorApp.Current.GetContentProfile();
            int daysUntilShowPromptAgain = 1;

            if (showAlways || !profile.IsContentUpdating)
            {
                if (showAlways || profile.DateLastUpdated < DateTime.Now.AddDays(-1 * daysUntilOutOfDate))
                {
                    // When Wi-Fi-only updates are set and no Wi-Fi profile is active, an
                    // informational prompt without buttons is built, and the last-shown date is
                    // not consulted.
                    if (await RenvedorApp.Current.Preferences.WifiOnlyUpdates() && !Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi))
                    {
                        contentUpdatePromptItem = new PromptItem
                        {
                            Id = PromptType.UpdateContent,
                            IconCode = "\uf06a",
                            Title = AppResources.OutOfDate_Title,
                            Message = string.Format(AppResources.OutOfDate_NoWiFi_Message, daysUntilOutOfDate),
                            AreButtonsVisible = false
                        };
                    }
                    else
                    {
                        // Otherwise the prompt with the Update button is built only if it was last
                        // shown more than a day ago.
                        if (showAlways || await RenvedorApp.Current.Preferences.DateLastShownContentUpdatePrompt() < DateTime.Now.AddDays(-1 * daysUntilShowPromptAgain))
                        {
                            contentUpdatePromptItem = new PromptItem
                            {
                                Id = PromptType.UpdateContent,
                                IconCode = "\uf06a",
                                Title = AppResources.OutOfDate_Title,
                                Message = string.Format(AppResources.OutOfDate_Message, daysUntilOutOfDate),
                                YesButtonText = AppResources.OutOfDate_Update
                            };
                        }
                    }
                }
            }

            return contentUpdatePromptItem;
        }

        public static string GetCampgroundShareLink(string campgroundAlias, string secondary, string title, string id)
        {
            var url = $"{AppSettings.BaseImageUrl}/campgrounds/{campgroundAlias}/{secondary}/{ToSlug(title, id)}";

            return url;
        }

        /// <summary>
        /// Trims the input, turns spaces into hyphens and lowercases it, then strips everything
        /// except ASCII letters, hyphens and underscores, so digits are removed. Repeated hyphens
        /// are collapsed, then an underscore and the id are appended: "Fall Fest 2" with id 42
        /// becomes "fall-fest-_42". A null title throws at Trim.
        /// </summary>
        private static string ToSlug(string input, string id)
        {
            input = input.Trim().Replace(" ", "-").ToLower();
            input = Regex.Replace(input, "[^a-zA-Z-_]", "");
            input = Regex.Replace(input, "-{2,}", "-");
            return input + "_" + id;
        }
    }
}
