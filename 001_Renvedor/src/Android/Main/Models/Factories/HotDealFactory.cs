/*
 * Turns hotdeals/hotdeal elements into HotDeal objects marked with the Cms source. It reads text
 * fields, a public flag, four dates parsed in en-US date format and an optional photo path. Each
 * deal is parsed inside its own try, so a deal whose fields fail to read or convert is dropped and
 * the others still load.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Renvedor.Mobile.Helpers;

namespace Renvedor.Mobile.Models.Factories
{
	public class HotDealFactory
	{
		public static List<HotDeal> Construct(XElement xeCampground)
        {
			HotDeal hdHotDeal = new HotDeal();
			List<HotDeal> liHotDeal = new List<HotDeal>();
			
			// Using the en-US format fixes month-before-day order for the dates, whatever the
			// device culture is.
			IFormatProvider fpUsaFormat = new CultureInfo("en-US").DateTimeFormat;
			
            if (xeCampground.Elements("hotdeals").Any() && xeCampground.Elements("hotdeals").Elements("hotdeal").Any())
            {
				// The alias is read outside the try, so a missing generalinfo/alias throws out of
				// Construct instead of skipping a deal.
				string sCampgroundAlias = xeCampground.Element("generalinfo").Element("alias").Value.Trim();
				
                foreach (XElement xeHotDeal in xeCampground.Element("hotdeals").Elements("hotdeal"))
                {
					hdHotDeal = new HotDeal();
					hdHotDeal.Source = HotDeal.Sources.Cms;
					
					try
					{
						hdHotDeal.Code = xeHotDeal.Element("code").Value.Trim();
						hdHotDeal.Title = xeHotDeal.Element("title").Value.Trim();

						// Convert.ToBoolean accepts only "True" or "False" in any case; values
						// such as "1" or "yes" throw, and that deal is skipped.
						hdHotDeal.Public = Convert.ToBoolean(xeHotDeal.Element("public").Value.Trim());

						hdHotDeal.ValidStartDate = Convert.ToDateTime(xeHotDeal.Element("validstartdate").Value.Trim(), fpUsaFormat);
						hdHotDeal.ValidEndDate = Convert.ToDateTime(xeHotDeal.Element("validenddate").Value.Trim(), fpUsaFormat);

						hdHotDeal.DisplayStartDate = Convert.ToDateTime(xeHotDeal.Element("displaystartdate").Value.Trim(), fpUsaFormat);
						hdHotDeal.DisplayEndDate = Convert.ToDateTime(xeHotDeal.Element("displayenddate").Value.Trim(), fpUsaFormat);

						hdHotDeal.Terms = xeHotDeal.Element("terms").Value.Trim();
						hdHotDeal.Description = xeHotDeal.Element("description").Value.Trim();
						// Only the file name part of the stored photo value is kept. With alias
						// "abc", "img/x.jpg" becomes "/content/campgrounds/abc/hotdeals/x.jpg". A
						// missing or empty photo gives null.
						hdHotDeal.Photo = (xeHotDeal.Elements("photo").Any() && !string.IsNullOrEmpty(xeHotDeal.Element("photo").Value)) ? string.Format("/content/campgrounds/{0}/hotdeals/{1}", sCampgroundAlias, Path.GetFileName(xeHotDeal.Element("photo").Value.Trim())) : null;
						// This is true only when the trimmed code is exactly "*V".
						hdHotDeal.VkrRequired = (hdHotDeal.Code == "*V");

						// The Add sits inside the try, so a deal whose later field throws never
						// gets into the list half-filled.
						liHotDeal.Add(hdHotDeal);
					}
					catch (Exception)
					{

					}
				}
			}
            
			return liHotDeal;
        }
	}
}
