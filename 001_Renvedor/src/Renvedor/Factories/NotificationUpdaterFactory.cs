/*
 * Keeps the campground IDs from a content update and posts two kinds of system notification,
 * emergency alerts and campground updates. Tapping either one opens MainActivity with a "LoadType"
 * extra of "NOTIFY". Each kind uses its own notification ID, so both can show at once, and a new
 * post replaces the earlier one of the same kind. Exceptions while posting are swallowed.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Support.V4.App;

using Renvedor.Mobile.Helpers;
using Renvedor.Mobile.Models;
using Renvedor.AndroidApp;

namespace Renvedor.Mobile.AL.Factories
{
	public class NotificationUpdaterFactory : INotificationUpdaterFactory
	{
		Context _cContext;
		DeviceProfile _dpProfile;
		ContentProfile _cpProfile;

		List<int> UpdatedCampgrounds { get; set; }

		public NotificationUpdaterFactory(Context cContext, ContentUpdateResults curResults)
		{
			_dpProfile = (new DeviceProfileFactory()).Construct();
			_cpProfile = (new ContentProfileFactory()).Construct();
			_cContext = cContext;
			// A null result gives an empty list. Otherwise the result's own list reference is kept
			// as is, even if it is null.
			UpdatedCampgrounds = curResults != null ? curResults.CampgroundsUpdated : new List<int>();
		}

		public List<int> GetUpdatedCampgrounds()
		{
			return UpdatedCampgrounds;
		}

		/// <summary>
		/// This method has no effect.
		/// </summary>
		public void SendApplicationNotifications(int iCount)
		{
			//NOTE:  Not using APP type
		}

		/// <summary>
		/// iCount becomes the notification's number badge. TaskStackBuilder adds MainActivity's
		/// declared parent activities, so Back from the opened screen goes through them. Both send
		/// methods ask for request code 0 with UpdateCurrent on the same target activity, so they
		/// share one PendingIntent whose extras are replaced by the latest call.
		/// </summary>
		public void SendAlertNotifications(int iCount)
		{
			try
			{
				Intent intResultIntent = new Intent(_cContext, typeof(MainActivity));

				Bundle bPackage = new Bundle();
				bPackage.PutString("LoadType", "NOTIFY");
				intResultIntent.PutExtras(bPackage);

				Android.Support.V4.App.TaskStackBuilder stackBuilder = Android.Support.V4.App.TaskStackBuilder.Create(_cContext);
				stackBuilder.AddParentStack(Java.Lang.Class.FromType(typeof(MainActivity)));
				stackBuilder.AddNextIntent(intResultIntent);

				PendingIntent resultPendingIntent = stackBuilder.GetPendingIntent(0, (int)PendingIntentFlags.UpdateCurrent);
								
				NotificationCompat.Builder nBuilder = new NotificationCompat.Builder(_cContext, "default")
																			.SetAutoCancel(true)
																			.SetContentIntent(resultPendingIntent)
																			.SetContentTitle("Emergency Alert")
																			.SetNumber(iCount)
																			.SetSmallIcon(Resource.Drawable.icon)
																			.SetContentText(String.Format("There are emergency alerts for your upcoming campgrounds reservations."));

				NotificationManager nmManager = (NotificationManager)_cContext.GetSystemService(Context.NotificationService);
				// Notification ID 0 is reserved for alerts, and 1 is used by
				// SendCampgroundNotifications.
				nmManager.Notify(0, nBuilder.Build());

			}
			catch (Exception exError)
			{
			}
		}

		/// <summary>
		/// This matches SendAlertNotifications except for the title, the text and notification ID
		/// 1.
		/// </summary>
		public void SendCampgroundNotifications(int iCount)
		{
			try
			{
				Intent intResultIntent = new Intent(_cContext, typeof(MainActivity));

				Bundle bPackage = new Bundle();
				bPackage.PutString("LoadType", "NOTIFY");
				intResultIntent.PutExtras(bPackage);

				Android.Support.V4.App.TaskStackBuilder stackBuilder = Android.Support.V4.App.TaskStackBuilder.Create(_cContext);
				stackBuilder.AddParentStack(Java.Lang.Class.FromType(typeof(MainActivity)));
				stackBuilder.AddNextIntent(intResultIntent);

				PendingIntent resultPendingIntent = stackBuilder.GetPendingIntent(0, (int)PendingIntentFlags.UpdateCurrent);

				NotificationCompat.Builder nBuilder = new NotificationCompat.Builder(_cContext, "default")
																			.SetAutoCancel(true)
																			.SetContentIntent(resultPendingIntent)
																			.SetContentTitle("Campground Updates")
																			.SetNumber(iCount)
																			.SetSmallIcon(Resource.Drawable.icon)
																			.SetContentText(String.Format("There are updates to your favorite campgrounds."));

				NotificationManager nmManager = (NotificationManager)_cContext.GetSystemService(Context.NotificationService);
				nmManager.Notify(1, nBuilder.Build());

			}
			catch (Exception exError)
			{
			}
		}
	}
}
