/*
 * Builds video objects from a campground XML element, either all videos or the one whose url
 * matches a given value. Thumbnail file names become site-relative paths under the campground
 * alias. A thumbnail is set only when its element exists and has text, while title and videolink
 * are read unconditionally.
 */
using System.Linq;
using Renvedor.MobileApplicationV3.Models.Objects.Campgrounds;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    public class VideoFactory
    {
        public static List<Video> Construct(XElement campgroundElement)
        {
            var video = new Video();
            var videos = new List<Video>();

            // Make sure required nodes exist.
            if (campgroundElement.Elements("videos").Any() && campgroundElement.Elements("videos").Elements("video").Any())
            {
                var campgroundAlias = campgroundElement.Element("generalinfo").Element("alias").Value.Trim();
                // The guard checks every videos element, but only the first one is iterated. Each
                // video needs title and videolink children, or Value on a missing element throws.
                foreach (var videoElement in campgroundElement.Element("videos").Elements("video"))
                {
                    video = new Video();
                    video.Title = videoElement.Element("title").Value.Trim();

                    // Without a non-empty thumbnail, the property keeps its default.
                    if (videoElement.Element("thumbnail") != null && string.IsNullOrEmpty(videoElement.Element("thumbnail").Value) == false)
                    {
                        video.Thumbnail = GetNewImagePath(campgroundAlias, videoElement.Element("thumbnail").Value.Trim());
                    }
                    video.VideoLink = videoElement.Element("videolink").Value.Trim();
                    videos.Add(video);
                }
            }

            return videos;
        }

        public static Video Construct(XElement campgroundElement, string videoUrl)
        {
            var video = new Video();

            // Make sure required nodes exist.
            if (campgroundElement.Elements("videos").Any() && campgroundElement.Elements("videos").Elements("video").Any())
            {
                var campgroundAlias = campgroundElement.Element("generalinfo").Element("alias").Value.Trim();
                // The lookup compares the url child without regard to case. No match returns null
                // and several matches throw. A failed guard returns the empty Video created at the
                // start.
                video = campgroundElement.Elements("videos").Elements("video")
                    .Where(x => x.Element("url").Value.ToLower().Equals(videoUrl.ToLower()))
                    .Select(x =>
                    {
                        return new Video()
                        {
                            Title = x.Element("title").Value.Trim(),
                            Thumbnail = x.Element("thumbnail") != null && string.IsNullOrEmpty(x.Element("thumbnail").Value) == false ? GetNewImagePath(campgroundAlias, x.Element("thumbnail").Value.Trim()) : null,
                            VideoLink = x.Element("videolink").Value.Trim()
                        };
                    }).SingleOrDefault();
            }

            return video;
        }

        private static string GetNewImagePath(string campgroundAlias, string fileName)
        {
            // For alias "pine" and file "t.jpg" this gives
            // "/content/campgrounds/pine/videos/t.jpg".
            return $"/content/campgrounds/{campgroundAlias}/videos/{fileName}";
        }

        /// <summary>
        /// True when newUrl starts with the video path built from campgroundId and oldUrl.
        /// </summary>
        private static bool IsVideoMatch(string campgroundId, string oldUrl, string newUrl)
        {
            var oldImagePath = GetNewImagePath(campgroundId, oldUrl);
            return newUrl.StartsWith(oldImagePath);
        }
    }
}
