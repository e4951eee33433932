/*
 * Reads campground review summaries from an XML file whose path is given at construction, and
 * fetches paged review lists from the review service. Both summary methods go through the private
 * loader, so the file is read again on every call. When the path is unset or the file is absent,
 * the loader returns null, and the callers then return an empty dictionary or null.
 */
using Renvedor.ReviewServices;
using Renvedor.Web.Models.Factories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.IO;
using System.Xml.Linq;

namespace Renvedor.Mobile.Models
{
    public class ReviewsBLL
    {
        #region Fields

        /// <summary>
        /// Path of the summary XML file. The parameterless constructor leaves it null, and
        /// File.Exists then returns false, so no file is loaded.
        /// </summary>
        public string _sSummaryReviewLocation;

        #endregion Fields

        #region Constructors

        public ReviewsBLL()
        {
        }

        public ReviewsBLL(string sSummaryReviewLocation)
        {
            _sSummaryReviewLocation = sSummaryReviewLocation;
        }

        #endregion Constructors

        #region Private Methods

        /// <summary>
        /// Returns null rather than throwing when the file does not exist, so callers must check
        /// the result.
        /// </summary>
        private XDocument GetFullReviewSummaryFile()
        {
            XDocument reviewStats = null;
            if (System.IO.File.Exists(_sSummaryReviewLocation))
            {
                reviewStats = XDocument.Load(_sSummaryReviewLocation);
            }

            return reviewStats;
        }

        #endregion Private Methods
        #region Public Methods
        /// <summary>
        /// Requests one page of reviews sorted by date added and copies them into a list; a null
        /// result from the service becomes an empty list.
        /// </summary>
        public List<Review> GetReviewDetails(string sCategory, int iCampgroundID, int iPageNumber, int iPageSize, string sSearch, string sSiteType)
        {
            Renvedor.ReviewServices.ReviewServices Svc = new Renvedor.ReviewServices.ReviewServices();
            Renvedor.ReviewServices.Review[] reviews = Svc.GetReviewsPaged("","", iCampgroundID, sCategory, iPageNumber, iPageSize, sSearch, Renvedor.ReviewServices.SortByTypes.DateAdded, sSiteType); 
            List<Review> ReviewList = new List<Review>();
            if (reviews != null)
            {
                foreach (Review r in reviews)
                {
                    ReviewList.Add(r);
                }
            }

            return ReviewList;
        }

        /// <summary>
        /// Builds a lookup of summaries keyed by campground ID. If two elements map to the same ID,
        /// the first is kept. Entries the factory returns as null are skipped.
        /// </summary>
        public Dictionary<int, ReviewSummary> GetReviewSummaries()
        {
            Renvedor.Web.Models.Factories.ReviewSummaryFactory rsFactory = new ReviewSummaryFactory();
            Dictionary<int, ReviewSummary> summaryDictionary = new Dictionary<int, ReviewSummary>();
            ReviewSummary rs = null;

            XDocument reviewStats = GetFullReviewSummaryFile();

            if (reviewStats != null)
            {
                foreach (XElement campgrounds in reviewStats.Elements("campgrounds").Elements("campground"))
                {
                    if (campgrounds != null)
                    {
                        rs = rsFactory.Construct(campgrounds);
                        if (rs != null && !summaryDictionary.ContainsKey(Convert.ToInt32(rs.CampgroundID)))
                        {
                            summaryDictionary.Add(Convert.ToInt32(rs.CampgroundID), rs);
                        }
                    }
                }
            }

            return summaryDictionary;
        }

        public ReviewSummary GetReviewSummary(int iCampgroundID)
        {
            Renvedor.Web.Models.Factories.ReviewSummaryFactory rsFactory = new ReviewSummaryFactory();
            ReviewSummary rs = null;

            XDocument reviewStats = GetFullReviewSummaryFile();

            if (reviewStats != null)
            {
                // IDs are zero-padded to six digits to match the attribute text, so 42 is compared
                // as "000042".
                XElement campground = reviewStats.Elements("campgrounds").Elements("campground").Where(x => x.Attribute("id").Value == iCampgroundID.ToString("D6")).FirstOrDefault();
                if (campground != null)
                {
                    rs = rsFactory.Construct(campground);
                }
            }

            // Null when the file is missing or no campground matches.
            return rs;
        }

        #endregion Public Methods
    }
}
