/*
 * Turns a campground's XML groups section into a Group model, and a Group into a GroupViewModel
 * for display. The public Construct(XElement) reads the campground alias and website URL from
 * generalinfo and hands the first group element to the private Construct. That method builds the
 * sales pitches, photos and services, and the public method keeps the result only if its sales
 * pitch is non-empty. Photo URLs join CampgroundsBLL's content path with the groups folder and the
 * image file name. The view-model Construct then maps the Group, sizing photos to the device's
 * maximum request width.
 */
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
    /// Creates Group objects from Group source data.
    /// </summary>
    public class GroupFactory
    {
        #region Public Methods

        /// <summary>
        /// Constructs the first valid Group for the campground from the specified campground Group element.
        /// </summary>
        /// <param name="campgroundElement">Campground Group Element.</param>
        /// <returns>First valid Group.</returns>
        public static Group Construct(XElement campgroundElement)
        {
            // Stays null when there is no usable group, so callers get null for a missing section,
            // an empty first groups element, or an empty sales pitch.
            var group = default(Group);

            // Both checks span every groups element, but the loop below reads only the first one;
            // if that first one has no group children, the loop body never runs and null is
            // returned.
            if (campgroundElement.Elements("groups").Any() && campgroundElement.Elements("groups").Elements("group").Any())
            {
                // generalinfo, alias, website and url must all exist, or a NullReferenceException
                // escapes; the two values are read once and shared by every photo URL built below.
                var campgroundAlias = campgroundElement.Element("generalinfo").Element("alias").Value.Trim();
                var websiteUrl = campgroundElement.Element("generalinfo").Element("website").Element("url").Value.Trim();

                foreach (var el in campgroundElement.Element("groups").Elements("group"))
                {
                    group = new Group();
                    group = Construct(el, campgroundAlias, websiteUrl);
                    // Only the first group element is ever considered because the unconditional
                    // break ends the loop after it; a blank or whitespace-only sales pitch,
                    // trimmed to empty, turns the result into null rather than trying later
                    // groups.
                    if (string.IsNullOrEmpty(group.SalesPitch))
                    {
                        group = null;
                    }

                    break;
                }
            }

            return group;
        }

        /// <summary>
        /// Construct GroupsViewModel object from Group object.
        /// </summary>
        /// <param name="group">Group object.</param>
        /// <param name="deviceProfile">User's device profile.</param>
        /// <returns>The groups view model.</returns>
        public static GroupViewModel Construct(Group group, DeviceProfile deviceProfile, string campgroundName)
        {
            var groupViewModel = new GroupViewModel();
            // The view model's GroupId is always 0, whatever the source group holds.
            const int groupId = 0;

            // A null group yields a GroupViewModel holding only its default values, not null.
            if (group != null)
            {
                // Photos go through PhotoFactory with this device's width limit from PhotoHelper;
                // a null or empty photo list becomes an empty list, so Photos is never null when a
                // group is given.
                var photos = (group.Photos?.Any() == true) ? Models.Factories.PhotoFactory.Construct(group.Photos, PhotoHelper.GetPhotoRequestMaxWidth(deviceProfile)) : new List<PhotoViewModel>();

                groupViewModel.GroupId = groupId;
                groupViewModel.SalesPitch = group.SalesPitch;
                groupViewModel.GroupServicesSalesPitch = group.GroupServicesSalesPitch;
                groupViewModel.Photos = photos;
                groupViewModel.CampgroundName = campgroundName;
                groupViewModel.GroupServices = group.GroupServices;
            }

            return groupViewModel;
        }


        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Constructs the specified campground Group from the specified  campground Group element.
        /// </summary>
        /// <param name="campgroundGroupElement">Campground Group Element.</param>
        /// <param name="campgroundAlias">Campground alias.</param>
        /// <param name="websiteUrl">Campground website url.</param>
        /// <returns>First valid Group.</returns>
        private static Group Construct(XElement campgroundGroupElement, string campgroundAlias, string websiteUrl)
        {
            var group = new Group();
            // salespitch and servicessalespitch are required, and a missing element throws a
            // NullReferenceException; trimming turns whitespace-only text into empty, which makes
            // the public Construct drop the group.
            group.SalesPitch = campgroundGroupElement.Element("salespitch").Value.Trim();
            group.GroupServicesSalesPitch = campgroundGroupElement.Element("servicessalespitch").Value.Trim();

            // photos
            if ((campgroundGroupElement.Element("photos") != null) && campgroundGroupElement.Element("photos").HasElements)
            {
                // Every child of photos is treated as a photo whatever its name, and each one must
                // have title, image and description children; unlike the pitches, these values are
                // not trimmed.
                var photos = from el in campgroundGroupElement.Element("photos").Elements()
                             select el;
                group.Photos = new List<Photo>();
                foreach (var el in photos)
                {
                    var photo = new Photo();
                    photo.Title = el.Element("title").Value;
                    // Example: with a content path P that ends in a slash and an image value
                    // f.jpg, the URL becomes P followed by groups/f.jpg.
                    photo.Url = GetNewImagePath(CampgroundsBLL.GetContentPath(websiteUrl, campgroundAlias), el.Element("image").Value);
                    photo.Description = el.Element("description").Value;

                    group.Photos.Add(photo);
                }
            }

            // services
            if ((campgroundGroupElement.Element("services") != null) && campgroundGroupElement.Element("services").HasElements)
            {
                var groupServices = from el in campgroundGroupElement.Element("services").Elements()
                                    select el;
                group.GroupServices = new List<GroupService>();
                foreach (var el in groupServices)
                {
                    var groupService = new GroupService();
                    groupService.Title = el.Element("title").Value;
                    groupService.Description = el.Element("description").Value;

                    group.GroupServices.Add(groupService);
                }
            }

            return group;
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
            // Plain concatenation, so any separator between basePath and the groups folder must
            // already be at the end of basePath.
            return basePath + "groups/" + fileName;
        }

        #endregion
    }
}
