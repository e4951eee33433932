/*
 * Reuses CampDetailDialog to show directions. The constructor taking coordinates overwrites the
 * item's Detail1 with a maps navigation address, and OnCreateView makes the first detail view open
 * that address.
 */
using System;
using System.Globalization;

using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Renvedor.Mobile.AL.Campground
{
	/// <summary>
	/// Driving directions and locator map of a campground, with a link to navigate there
	/// </summary>
	public class CampDirectionsDialog : CampDetailDialog
	{
		/// <summary>
		/// The parameterless constructor lets Android re-create the fragment.
		/// </summary>
		public CampDirectionsDialog()
		{
		}

		public CampDirectionsDialog(CampDetail cdItem, double dLatitude, double dLongitude) : base(cdItem)
		{
			// Invariant culture keeps a dot decimal separator, so 45.5 is never written as 45,5;
			// the passed item itself is modified.
			cdItem.Detail1 = String.Format(CultureInfo.InvariantCulture, "http://maps.google.com/maps?daddr={0},{1}", dLatitude, dLongitude);
		}

		public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
		{
			View vView = base.OnCreateView(iInflater, vgContainer, bSavedInstanceState);

			TextView tvNavigate = vView.FindViewById<TextView>(Resource.Id.campground_detail_one);
			if (tvNavigate != null && _cdItem != null && !String.IsNullOrEmpty(_cdItem.Detail1))
			{
				tvNavigate.Click += (sender, e) =>
				{
					// ActionView lets the system pick an app that handles the address.
					StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(_cdItem.Detail1)));
				};
			}

			return vView;
		}
	}
}
