/*
 * A campground review tied to a reservation: rating, reviewer flags, comment, stay dates, site
 * type details, status, and an optional response. Rating is a decimal rather than an integer.
 */
using System;

namespace Renvedor.Mobile.Models
{
	[Serializable]
	public class Review
	{
		public string ReviewID { get; set; }
		public string ReservationID { get; set; }
		public decimal Rating { get; set; }
		public bool IsVKR { get; set; }
		public string ReviewComment { get; set; }
		public DateTime DateEntered { get; set; }
		public DateTime DateArrived { get; set; }
		public DateTime DateDeparted { get; set; } 
		public string SiteType { get; set; }
		public bool CamperOptIn { get; set; }
		public string Status { get; set; }
		public string SiteTypeCategoryCode { get; set; }
		public string SiteTypeIcon { get; set; }
		public string ReviewResponseID { get; set; }
		public string ReviewResponse { get; set; }
	}
}
