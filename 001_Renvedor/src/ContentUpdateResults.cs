/*
 * Result of a content update: whether anything changed and which campground IDs were updated.
 */
using System;
using System.Collections.Generic;

namespace Renvedor.Mobile.Models
{
	[Serializable]
	public class ContentUpdateResults
	{
		public bool ContentUpdated { get; set; }
		public List<int> CampgroundsUpdated { get; set; }
	}
}
