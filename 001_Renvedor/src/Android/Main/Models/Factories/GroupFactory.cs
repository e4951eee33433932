/*
 * Builds at most one Group from a campground XML element. The public Construct reads the
 * campground alias and website url from generalinfo. It then passes a group element to the private
 * overload, which fills the sales pitches and the photo and service lists. Photo urls come from
 * CampgroundsBLL.GetContentPath with "groups/" and the file name added by GetNewImagePath. The
 * result is null when there is no group or when the first group's sales pitch is empty.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Renvedor.Mobile.Models.Factories
{
	public class GroupFactory
	{
		public static Group Construct(XElement xeCampground)
		{
			Group gGroup = null;

			if (xeCampground.Elements("groups").Any() && xeCampground.Elements("groups").Elements("group").Any())
			{
				// When groups exist, generalinfo/alias and generalinfo/website/url must also
				// exist, or the Value read throws.
				string sCampgroundAlias = xeCampground.Element("generalinfo").Element("alias").Value.Trim();
				string sWebsiteUrl = xeCampground.Element("generalinfo").Element("website").Element("url").Value.Trim();

				// Both branches break, so only the first group element is ever built. It is
				// returned when its sales pitch is non-empty, and null is returned otherwise.
				foreach (XElement xeCampgroundGroup in xeCampground.Element("groups").Elements("group"))
                {
					gGroup = new Group();
					gGroup = Construct(xeCampgroundGroup, sCampgroundAlias, sWebsiteUrl);

                    if (!string.IsNullOrEmpty(gGroup.SalesPitch))
                    {
						break;
                    }

					gGroup = null;
					break;
				}
			}

			return gGroup;
		}
		private static Group Construct(XElement xeCampgroundGroup, string sCampgroundAlias, string sWebsiteUrl)
		{
			Group gGroup = new Group();

			gGroup = new Group();
			// salespitch and servicessalespitch are required children and are trimmed, while the
			// photo and service texts below are stored untrimmed.
			gGroup.SalesPitch = xeCampgroundGroup.Element("salespitch").Value.Trim();
			gGroup.GroupServicesSalesPitch = xeCampgroundGroup.Element("servicessalespitch").Value.Trim();

			if (xeCampgroundGroup.Element("photos") != null && xeCampgroundGroup.Element("photos").HasElements)
			{
				// Photos and GroupServices are set only when their container has child elements;
				// otherwise they keep whatever Group gives them.
				gGroup.Photos = new System.Collections.Generic.List<Photo>()
;
				// Elements() takes every child whatever its name, and each child must have title,
				// image and description, or the loop throws.
				foreach (var xe in from el in xeCampgroundGroup.Element("photos").Elements()
															 select el)
				{
					Photo pPhoto = new Photo();
					pPhoto.Title = xe.Element("title").Value;
					pPhoto.Url = GetNewImagePath(CampgroundsBLL.GetContentPath(sWebsiteUrl, sCampgroundAlias), xe.Element("image").Value);
					pPhoto.Description = xe.Element("description").Value;

					gGroup.Photos.Add(pPhoto);
				}
			}

			if (xeCampgroundGroup.Element("services") != null && xeCampgroundGroup.Element("services").HasElements)
			{
				gGroup.GroupServices = new System.Collections.Generic.List<GroupService>()
;
				foreach (var xe in from el in xeCampgroundGroup.Element("services").Elements()
								   select el)
				{
					GroupService gsGroupService = new GroupService();
					gsGroupService.Title = xe.Element("title").Value;
					gsGroupService.Description = xe.Element("description").Value;

					gGroup.GroupServices.Add(gsGroupService);
				}
			}

			return gGroup;
		}
		private static string GetNewImagePath(string sBasePath, string sFileName)
		{
			// No separator is added, so a base of "base/" with "a.jpg" gives "base/groups/a.jpg",
			// and a base without a trailing slash runs straight into "groups".
			return string.Format("{0}groups/{1}", sBasePath, sFileName);
		}
	}
}
