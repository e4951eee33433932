/*
 * Reads introsummaries/introsummary elements into IntroSummary objects, each with its trimmed
 * summary text and a type parsed by name into IntroSummary.SummaryTypes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Renvedor.Mobile.Helpers;

namespace Renvedor.Mobile.Models.Factories
{
	public class IntroSummaryFactory
	{
		public static List<IntroSummary> Construct(XElement xeCampground)
        {
			IntroSummary isIntroSummary = new IntroSummary();
			List<IntroSummary> liIntroSummary = new List<IntroSummary>();
			
            if (xeCampground.Elements("introsummaries").Any() && xeCampground.Elements("introsummaries").Elements("introsummary").Any())
            {
                foreach (XElement xeIntroSummary in xeCampground.Element("introsummaries").Elements("introsummary"))
                {
					isIntroSummary = new IntroSummary();
					isIntroSummary.Summary = xeIntroSummary.Element("summary").Value.Trim();
					// Enum.Parse without ignoreCase is case-sensitive and also accepts numeric
					// strings. An unknown name throws ArgumentException, and with no catch the
					// whole list is lost.
					isIntroSummary.SummaryType = (IntroSummary.SummaryTypes)Enum.Parse(typeof(IntroSummary.SummaryTypes), xeIntroSummary.Element("type").Value.Trim());
					
					liIntroSummary.Add(isIntroSummary);
				}
			}
            
			return liIntroSummary;
        }
	}
}
