/*
 * Builds News items from campnews/news elements. Each item gets a trimmed title, a description
 * passed through Utilities.CleanDocuments with the campground alias, an order number and an active
 * flag. Each item also gets related links, given an http prefix when no scheme is present, and
 * related documents, whose paths are built from CampgroundsBLL.GetContentPath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Renvedor.Mobile.Helpers;

namespace Renvedor.Mobile.Models.Factories
{
	public class NewsFactory
	{
		public static List<News> Construct(XElement xeCampground)
        {
			News nNews = new News();
			List<News> liNews = new List<News>();

			if (xeCampground.Elements("campnews").Any() && xeCampground.Elements("campnews").Elements("news").Any())
            {
				string sCampgroundAlias = xeCampground.Element("generalinfo").Element("alias").Value.Trim();
				string sWebsiteUrl = xeCampground.Element("generalinfo").Element("website").Element("url").Value.Trim();

				foreach (XElement xeNews in xeCampground.Element("campnews").Elements("news"))
                {
					nNews = new News();
					nNews.Title = xeNews.Element("title").Value.Trim();
					nNews.Description = xeNews.Element("description").Value.Trim();
					// CleanDocuments is called only on non-empty descriptions, so an empty
					// description stays empty.
					nNews.Description = string.IsNullOrEmpty(nNews.Description) ? nNews.Description : Utilities.CleanDocuments(nNews.Description, sCampgroundAlias);
					// orderid must be integer text and active must be "True" or "False"; otherwise
					// Convert throws, and with no catch the whole call fails.
					nNews.OrderNum = Convert.ToInt32(xeNews.Element("orderid").Value.Trim());
					nNews.Active = Convert.ToBoolean(xeNews.Element("active").Value.Trim());

					//	Related Links
					if (xeNews.Element("links") != null && xeNews.Element("links").HasElements)
						foreach (var xe in from el in xeNews.Element("links").Elements()
										   select el)
						{
							Link lLink = new Link();
							lLink.Text = xe.Element("text").Value;
							lLink.Url = (xe.Element("url").Value.Contains("http://") || xe.Element("url").Value.Contains("https://")) ? xe.Element("url").Value : string.Format("http://{0}", xe.Element("url").Value);

							nNews.Links.Add(lLink);
						}

					//	Related Documents
					if (xeNews.Element("documents") != null && xeNews.Element("documents").HasElements)
						foreach (var xe in from el in xeNews.Element("documents").Elements()
										   select el)
						{
							Document dDocument = new Document();
							// The path is the content path, then "documents/", then the untrimmed
							// documentpath value, joined with no separator check.
							dDocument.DocumentPath = CampgroundsBLL.GetContentPath(sWebsiteUrl, sCampgroundAlias) + "documents/" + xe.Element("documentpath").Value;
							dDocument.Title = xe.Element("text").Value;
							dDocument.ContentType = xe.Element("contenttype").Value;

							nNews.Documents.Add(dDocument);
						}

					liNews.Add(nNews);
				}
			}
            
			return liNews;
        }
	}
}
