using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Renvedor.MobileApplicationV3.Helpers;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    /// <summary>
    /// Creates Intro Summary objects from Intro Summary source data.
    /// </summary>
    public class IntroSummaryFactory
    {
        #region Public Methods

        /// <summary>
        /// Constructs the specified Intro Summaries for the campground from the specified campground Intro Summary element.
        /// </summary>
        /// <param name="campgroundElement">Campground Intro Summaries Element.</param>
        /// <returns>List of Intro Summaries.</returns>
        public static List<IntroSummary> Construct(XElement campgroundElement)
        {
            var introSummary = new IntroSummary();
            var introSummaries = new List<IntroSummary>();

            if (campgroundElement.Elements("introsummaries").Any() && campgroundElement.Elements("introsummaries").Elements("introsummary").Any())
            {
                foreach (var el in campgroundElement.Element("introsummaries").Elements("introsummary"))
                {
                    introSummary = new IntroSummary();
                    IntroSummary.SummaryTypes cmsSummaryType;
                    if (Enum.TryParse(el.Element("type").Value.Trim(), out cmsSummaryType))
                    {
                        introSummary.Summary = el.Element("summary").Value.Trim();
                        introSummary.SummaryType = cmsSummaryType;
                        introSummaries.Add(introSummary);
                    }
                }
            }

            return introSummaries;
        }

        #endregion Public Methods
    }
}
