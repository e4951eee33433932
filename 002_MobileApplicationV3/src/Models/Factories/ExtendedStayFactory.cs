using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.ViewModels;
using Renvedor.MobileApplicationV3.ViewModels.Campgrounds;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    /// <summary>
    /// Creates Extended Stay objects from Extended Stay source data.
    /// </summary>
    public class ExtendedStayFactory
    {
        #region Public Methods

        /// <summary>
        /// Constructs the specified Extended Stay for the campground from the specified campground Extended Stay element.
        /// </summary>
        /// <param name="campgroundElement">Campground Extended Stays Element.</param>
        /// <returns>Extended Stay.</returns>
        public static ExtendedStay Construct(XElement campgroundElement)
        {
            var extendedStay = default(ExtendedStay);

            if (campgroundElement.Elements("extendedstays").Any() && campgroundElement.Elements("extendedstays").Elements("extendedstay").Any())
            {
                var campgroundAlias = campgroundElement.Element("generalinfo").Element("alias").Value.Trim();
                var websiteUrl = campgroundElement.Element("generalinfo").Element("website").Element("url").Value.Trim();

                foreach (var el in campgroundElement.Element("extendedstays").Elements("extendedstay"))
                {
                    extendedStay = new ExtendedStay();
                    extendedStay = Construct(el, campgroundAlias, websiteUrl);
                    if (string.IsNullOrEmpty(extendedStay.SalesPitch))
                    {
                        extendedStay = null;
                    }

                    break;
                }
            }

            return extendedStay;
        }

        /// <summary>
        /// Constructs the Extended Stays for the campground from the specified campground Extended Stay element.
        /// </summary>
        /// <param name="campgroundElement">Campground Extended Stays.</param>
        /// <returns>List of Extended Stays.</returns>
        public static List<ExtendedStay> ConstructExtendedStaysList(XElement campgroundElement)
        {
            var extendedStays = new List<ExtendedStay>();

            if (campgroundElement.Elements("extendedstays").Any() && campgroundElement.Elements("extendedstays").Elements("extendedstay").Any())
            {
                var campgroundAlias = campgroundElement.Element("generalinfo").Element("alias").Value.Trim();
                var websiteUrl = campgroundElement.Element("generalinfo").Element("website").Element("url").Value.Trim();

                foreach (var el in campgroundElement.Element("extendedstays").Elements("extendedstay"))
                {
                    var extendedStay = new ExtendedStay();
                    extendedStay = Construct(el, campgroundAlias, websiteUrl);

                    if (!string.IsNullOrEmpty(extendedStay.SalesPitch))
                    {
                        extendedStays.Add(extendedStay);
                    }
                }
            }

            return extendedStays;
        }

        /// <summary>
        /// Constructs the Extended Stay view models that will be presented to the user.
        /// </summary>
        /// <param name="extendedStays">Extended Stays.</param>
        /// <param name="deviceProfile">Device Profile.</param>
        /// <returns>List of Extended Stay View Models.</returns>
        public static List<ExtendedStaysViewModel> ConstructExtendStayViewModels(List<ExtendedStay> extendedStays, DeviceProfile deviceProfile)
        {
            var models = new List<ExtendedStaysViewModel>();
            var maxPhotoWidth = PhotoHelper.GetPhotoRequestMaxWidth(deviceProfile);
            foreach (var extendedStay in extendedStays)
            {
                if (extendedStay != null)
                {
                    var extendedStayViewModel = ConstructExtendStayViewModel(extendedStay, maxPhotoWidth);
                    models.Add(extendedStayViewModel);
                }
            }

            return models;
        }

        /// <summary>
        /// Construct ExtendedStay View Model object from ExtendedStay object.
        /// </summary>
        /// <param name="extendedStay">ExtendedStay object array element.</param>
        /// <param name="maxPhotoWidth">Max photo width in pixels.</param>
        /// <returns>ExtendedStays view object.</returns>
        public static ExtendedStaysViewModel ConstructExtendStayViewModel(ExtendedStay extendedStay, int maxPhotoWidth)
        {
            var extendedStayViewModel = new ExtendedStaysViewModel
            {
                SalesPitch = extendedStay.SalesPitch,
                ActivitiesSalesPitch = extendedStay.ActivitiesSalesPitch,
                Photos = extendedStay.Photos?.Any() == true ? Models.Factories.PhotoFactory.Construct(extendedStay.Photos, maxPhotoWidth) : new List<PhotoViewModel>(),
                ExtendedStaySpecials = extendedStay.ExtendedStaySpecials,
                ExtendedStayID = extendedStay.ExtendedStayID
            };
            return extendedStayViewModel;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Constructs Extended Stay object from campground Extended Stay element.
        /// </summary>
        /// <param name="campgroundExtendedStay">Campground Extended Stay Element.</param>
        /// <param name="campgroundAlias">Campground alias.</param>
        /// <param name="websiteUrl">Campground website url.</param>
        /// <returns>Extended Stay Object.</returns>
        private static ExtendedStay Construct(XElement campgroundExtendedStay, string campgroundAlias, string websiteUrl)
        {
            var extendedStay = new ExtendedStay();
            extendedStay.SalesPitch = campgroundExtendedStay.Element("salespitch").Value.Trim();
            extendedStay.ActivitiesSalesPitch = campgroundExtendedStay.Element("activitiessalespitch").Value.Trim();

            // photos
            if ((campgroundExtendedStay.Element("photos") != null) && campgroundExtendedStay.Element("photos").HasElements)
            {
                var photos = from el in campgroundExtendedStay.Element("photos").Elements()
                             select el;
                extendedStay.Photos = new List<Photo>();
                foreach (var el in photos)
                {
                    var photo = new Photo();
                    photo.Title = el.Element("title").Value;
                    photo.Url = GetNewImagePath(CampgroundsBLL.GetContentPath(websiteUrl, campgroundAlias), el.Element("image").Value);
                    photo.Description = el.Element("description").Value;

                    extendedStay.Photos.Add(photo);
                }
            }

            // specials
            if ((campgroundExtendedStay.Element("specials") != null) && campgroundExtendedStay.Element("specials").HasElements)
            {
                var specials = from el in campgroundExtendedStay.Element("specials").Elements()
                               select el;
                extendedStay.ExtendedStaySpecials = new List<ExtendedStaySpecial>();
                foreach (var el in specials)
                {
                    var special = new ExtendedStaySpecial();
                    special.Title = el.Element("title").Value;
                    special.Description = el.Element("description").Value;

                    extendedStay.ExtendedStaySpecials.Add(special);
                }
            }

            return extendedStay;
        }

        #endregion Private Methods

        #region Utility Methods

        /// <summary>
        /// Gets the new image path.
        /// </summary>
        /// <param name="basePath">Base path.</param>
        /// <param name="fileName">File name.</param>
        /// <returns>New image path.</returns>
        private static string GetNewImagePath(string basePath, string fileName)
        {
            return basePath + "extendedstays/" + fileName;
        }

        #endregion
    }
}
