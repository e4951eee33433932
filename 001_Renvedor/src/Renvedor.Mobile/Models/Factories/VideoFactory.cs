/*
 * Builds Video objects from a campground XML element, either all videos or one chosen by its url
 * child. Each video takes its title and videolink, and a non-empty thumbnail name becomes a path
 * under /content/campgrounds/{alias}/videos/. Both overloads read the alias from generalinfo and
 * share the private path helper.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Renvedor.Mobile.Models;


namespace Renvedor.Mobile.Models.Factories
{
    public class VideoFactory
    {
        public static List<Video> Construct(XElement xeCampground)
        {
            Video oVideo = new Video();
            List<Video> lVideos = new List<Video>();

            // The guard looks at every videos element, but the loop reads only the first one, so
            // videos under any later videos element are skipped.
            if (xeCampground.Elements("videos").Any() && xeCampground.Elements("videos").Elements("video").Any())
            {


                string sCampgroundID = xeCampground.Element("generalinfo").Element("alias").Value.Trim();

                foreach (XElement v in xeCampground.Element("videos").Elements("video"))
                {
                    oVideo = new Video();
                    oVideo.Title = v.Element("title").Value.Trim();
                    // Thumbnail is set only for a present, non-empty element; otherwise it keeps
                    // whatever a new Video holds.
                    if (v.Element("thumbnail") != null && !string.IsNullOrEmpty(v.Element("thumbnail").Value))
                    {
                        oVideo.Thumbnail = GetNewImagePath(sCampgroundID, v.Element("thumbnail").Value.Trim());
                    }
                    oVideo.VideoLink = v.Element("videolink").Value.Trim();
                    lVideos.Add(oVideo);
                }
            }
            return lVideos;
        }

        public static Video Construct(XElement xeCampground, string sVideoUrl)
        {
            Video oVideo = new Video();

            if (xeCampground.Elements("videos").Any() && xeCampground.Elements("videos").Elements("video").Any())
            {
                string sCampgroundAlias = xeCampground.Element("generalinfo").Element("alias").Value.Trim();
                // Matches on the url child, not videolink, case-insensitively. SingleOrDefault
                // gives null on no match and throws on duplicates, while a failed guard returns an
                // empty Video.
                oVideo = xeCampground.Elements("videos").Elements("video").Where(x => x.Element("url").Value.ToLower().Equals(sVideoUrl.ToLower())).Select(x => new Video
                                                                                                                                                                   {
                                                                                                                                                                       Title = x.Element("title").Value.Trim(),
                                                                                                                                                                       Thumbnail = x.Element("thumbnail") != null && !string.IsNullOrEmpty(x.Element("thumbnail").Value) ? GetNewImagePath(sCampgroundAlias, x.Element("thumbnail").Value.Trim()) : null,
                                                                                                                                                                       VideoLink = x.Element("videolink").Value.Trim()
                                                                                                                                                                   }).SingleOrDefault();
            }
            return oVideo;
        }

        /// <summary>
        /// Alias "pines" and "t.jpg" give "/content/campgrounds/pines/videos/t.jpg"; unlike the
        /// photo helper, the base is fixed here and not taken from GetContentPath.
        /// </summary>
        private static string GetNewImagePath(string sCampgroundAlias, string sFileName)
        {
           return "/content/campgrounds/" + sCampgroundAlias + "/videos/" + sFileName;
        }

        /// <summary>
        /// Same prefix test as the photo version, but built with this file's video path.
        /// </summary>
        private static bool IsVideoMatch(string sCampgroundID, string sOldUrl, string sNewUrl)
        {
            return sNewUrl.StartsWith(GetNewImagePath(sCampgroundID, sOldUrl));
        }
    }
}
