/*
 * Reads a campground's campnews XML section into a list of News models, one per news element, in
 * document order. Each item gets its description cleaned with the campground alias, its links
 * given a scheme when they lack one, and its documents pointed at the documents folder under the
 * content path from CampgroundsBLL. There is no per-item error handling, so one malformed news
 * element ends the whole call with an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.ViewModels;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    /// <summary>
    /// Creates News objects from News source data.
    /// </summary>
    public class NewsFactory
    {
        #region Public Methods

        /// <summary>
        /// Constructs the specified News for the campground from the specified campground News element.
        /// </summary>
        /// <param name="campgroundElement">Campground News Element.</param>
        /// <returns>List of News.</returns>
        public static List<News> Construct(XElement campgroundElement)
        {
            var news = new News();
            var newsItems = new List<News>();
            if (campgroundElement.Elements("campnews").Any() && campgroundElement.Elements("campnews").Elements("news").Any())
            {
                // Both values are read once and reused for every description cleanup and document
                // path; generalinfo with alias and website/url must exist.
                var campgroundAlias = campgroundElement.Element("generalinfo").Element("alias").Value.Trim();
                var websiteUrl = campgroundElement.Element("generalinfo").Element("website").Element("url").Value.Trim();

                foreach (var el in campgroundElement.Element("campnews").Elements("news"))
                {
                    news = new News();
                    news.Title = el.Element("title").Value.Trim();
                    news.Description = el.Element("description").Value.Trim();
                    // Utilities.CleanDocuments runs only on a non-empty description and receives
                    // the campground alias.
                    if (!string.IsNullOrEmpty(news.Description))
                    {
                        news.Description = Renvedor.MobileApplicationV3.Helpers.Utilities.CleanDocuments(news.Description, campgroundAlias);
                    }

                    // orderid must be an integer string, and active must be true or false in any
                    // letter case, or Convert throws FormatException; a missing element throws
                    // NullReferenceException. Inactive items are still returned, with the Active
                    // flag only recorded.
                    news.OrderNum = Convert.ToInt32(el.Element("orderid").Value.Trim());
                    news.Active = Convert.ToBoolean(el.Element("active").Value.Trim());
                    if ((el.Element("links") != null) && el.Element("links").HasElements)
                    {
                        var links = from e in el.Element("links").Elements()
                                    select e;
                        foreach (var e in links)
                        {
                            var link = new Link();
                            link.Text = e.Element("text").Value;
                            link.Url = (!e.Element("url").Value.Contains("http://") && !e.Element("url").Value.Contains("https://")) ? string.Format("http://{0}", e.Element("url").Value) : e.Element("url").Value;
                            news.Links.Add(link);
                        }
                    }

                    if ((el.Element("documents") != null) && el.Element("documents").HasElements)
                    {
                        var documents = from e in el.Element("documents").Elements()
                                        select e;
                        foreach (var e in documents)
                        {
                            var document = new Document();
                            // The path is the content path, then documents/, then the documentpath
                            // value, joined with no separator added beyond those already present.
                            document.DocumentPath = CampgroundsBLL.GetContentPath(websiteUrl, campgroundAlias) + "documents/" + e.Element("documentpath").Value;
                            document.Title = e.Element("text").Value;
                            document.ContentType = e.Element("contenttype").Value;
                            news.Documents.Add(document);
                        }
                    }

                    newsItems.Add(news);
                }
            }

            return newsItems;
        }

        #endregion Public Methods
    }
}
