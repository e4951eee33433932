using System;
using System.Linq;
using System.Xml.Linq;
using Renvedor.Mobile.Models;

namespace Renvedor.Mobile.Models.Factories
{
    public class ExtendedStayFactory
    {
        public ExtendedStayFactory()
        {
        }


        /// <summary>
        /// Returns null unless the first extendedstay element has a non-empty sales pitch. Later
        /// extendedstay elements are never looked at.
        /// </summary>
        public static ExtendedStay Construct(XElement xeCampground)
        {
            
            ExtendedStay extendedStay = null;

            if (xeCampground.Elements("extendedstays").Any() && xeCampground.Elements("extendedstays").Elements("extendedstay").Any())
            {
                // The alias and website url must exist whenever an extendedstay element does, or
                // this throws.
                string sCampgroundAlias = xeCampground.Element("generalinfo").Element("alias").Value.Trim();
                string sWebsiteUrl = xeCampground.Element("generalinfo").Element("website").Element("url").Value.Trim();

                foreach (XElement xeExtendedStay in xeCampground.Element("extendedstays").Elements("extendedstay"))
                {
                    extendedStay = new ExtendedStay();
                    extendedStay = Construct(xeExtendedStay, sCampgroundAlias, sWebsiteUrl);
                    if (!string.IsNullOrEmpty(extendedStay.SalesPitch))
                        break;
                    // An empty sales pitch hides the whole extended stay, even if it has photos or
                    // specials.
                    extendedStay = null;
                    break;
                }
            }

            return extendedStay;
        }

        /// <summary>
        /// The salespitch and activitiessalespitch elements are required. Photos and specials stay
        /// at their defaults unless their elements have children.
        /// </summary>
        private static ExtendedStay Construct(XElement xeCampgroundExtendedStay, string sCampgroundAlias, string sWebsiteUrl)
        {
            var extendedStay = new ExtendedStay();
            extendedStay = new ExtendedStay();
            extendedStay.SalesPitch = xeCampgroundExtendedStay.Element("salespitch").Value.Trim();
            extendedStay.ActivitiesSalesPitch = xeCampgroundExtendedStay.Element("activitiessalespitch").Value.Trim();

            if (xeCampgroundExtendedStay.Element("photos") != null && xeCampgroundExtendedStay.Element("photos").HasElements)
            {

                var xePhotos = from el in xeCampgroundExtendedStay.Element("photos").Elements() select el;
                extendedStay.Photos = new System.Collections.Generic.List<Photo>();
                foreach (var xePhoto in xePhotos)
                {                    
                    var p = new Photo();
                    p.Title = xePhoto.Element("title").Value;
                    p.Url = GetNewImagePath(CampgroundsBLL.GetContentPath(sWebsiteUrl, sCampgroundAlias), xePhoto.Element("image").Value);
                    p.Description = xePhoto.Element("description").Value;
                    extendedStay.Photos.Add(p);
                }
            }

            if (xeCampgroundExtendedStay.Element("specials") != null && xeCampgroundExtendedStay.Element("specials").HasElements)
            {
                extendedStay.ExtendedStaySpecials = new System.Collections.Generic.List<ExtendedStaySpecial>();
                foreach (XElement xeSpecial in xeCampgroundExtendedStay.Element("specials").Elements())
                {
                    ExtendedStaySpecial ess = new ExtendedStaySpecial();
                    ess.Title = xeSpecial.Element("title").Value;
                    ess.Description = xeSpecial.Element("description").Value;
                    extendedStay.ExtendedStaySpecials.Add(ess);
                }
            }                
                
            return extendedStay;
        }

        private static string GetNewImagePath(string sBasePath, string sFileName)
        {
            // The file name is appended exactly as stored, so any subfolder in it is kept, unlike
            // event photos.
            return sBasePath + "extendedstays/" + sFileName;
        }
    }
}
