/*
 * Carries a nearby position and a campground list as event data.
 */
using System;
using System.Collections.Generic;

namespace Renvedor.AndroidApp
{
	public class MapListUpdateEventArgs : EventArgs
	{
		public Mobile.Helpers.Position NearbyPosition = null;
		public List<Mobile.Models.Campground> Campgrounds = null;
	}
}
