/*
 * Shows notifications from the app preferences, filtered by a list type, and handles deleting and
 * tapping them. InitializeData sets the list type and the list, from the saved bundle on restore
 * or from the arguments and preferences on first creation; OnCreate then hands the list to the
 * adapter. The delete and tap handlers change the stored notification, reload and refilter the
 * list, pass it to the adapter and set the empty-text visibility on the UI thread. A tap then
 * opens the deep link or shows a dialog whose button loads a campground fragment.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Graphics;
using Android.Net;
using Android.Views;
using Android.Widget;

using Renvedor.Mobile.Helpers;
using Renvedor.Mobile.Models;
using Renvedor.Mobile.AL;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.AL.Notifications;



namespace Renvedor.AndroidApp
{
		public class NotificationListFragment : ListFragmentBase
		{
				#region Subclasses

				/// <summary>
				/// Picks the filter: Local keeps Alert and Update notifications, Push keeps Push
				/// notifications and All keeps every type; all three drop notifications whose
				/// status is Deleted.
				/// </summary>
				public enum ListTypes
				{
						Push,
						Local,
						All
				}

				#endregion
				#region Fields

				/// <summary>
				/// Reassigned, not changed in place, on each reload, so OnListItemClick's position
				/// lookup depends on the adapter having been given the same list through
				/// UpdateItems.
				/// </summary>
				private List<Notification> _lNotifications = new List<Notification>();

				private NotificationListAdapter _oAdapter;
				private TextView _tvEmpty;

				#endregion
				#region Fragment Events

				/// <summary>
				/// Null until InitializeData runs, which leaves it set on every path;
				/// OnSaveInstanceState reads Value, so saving state before OnCreate would throw.
				/// </summary>
				private ListTypes? _ltListType;

				/// <summary>
				/// On restore, the list comes from the bundle and is not reloaded from preferences.
				/// On first creation, it is read from preferences and filtered by the chosen list
				/// type.
				/// </summary>
				private void InitializeData(Bundle bSavedInstanceState)
				{
						if (bSavedInstanceState != null)
						{
								// A list type that is already set is kept over the saved one.
								if (!_ltListType.HasValue)
								{
										ListTypes ltRetrievedListType = ListTypes.Local;
										// The parse ignores case, so a saved "push" gives Push.
										// The starting value Local is always overwritten, and a
										// failed parse selects All.
										if (!Enum.TryParse(bSavedInstanceState.GetString("ListType"), true, out ltRetrievedListType))
										{
												_ltListType = ListTypes.All;
										}
										else
										{
												_ltListType = ltRetrievedListType;
										}
								}

								String strNotifications = bSavedInstanceState.GetString("Notifications");

								// A missing or empty saved string leaves the list as it was, which
								// on a new instance is the empty initial list.
								if (!String.IsNullOrEmpty(strNotifications))
								{
										_lNotifications = SerializationHelper.DeserializeObject<List<Notification>>(strNotifications);
								}
						}
						else
						{
								ListTypes ltRetrievedListType = ListTypes.All;
								if (Arguments != null)
								{
										if (Arguments.GetString("ListType") != null && Enum.TryParse(Arguments.GetString("ListType"), out ltRetrievedListType))
										{
												_ltListType = ltRetrievedListType;
										}
										else
										{
												_ltListType = ListTypes.Local;
										}
								}
								if (!_ltListType.HasValue)
								{
										_ltListType = ListTypes.All;
								}

								ContentProfile oContentProfile = new ContentProfileFactory().Construct();

								// When the profile lacks data or preferences, nothing is loaded,
								// the list stays empty and the empty text is shown.
								if (oContentProfile.IsDataAvailable && oContentProfile.IsPreferencesAvailable)
								{
										App.Current.Preferences.UpdateContentProfile(oContentProfile);

										_lNotifications = App.Current.Preferences.GetNotifications();

										if (_ltListType == ListTypes.Local)
										{
												_lNotifications = _lNotifications.FindAll(n => (n.NotificationType == Notification.NotificationTypes.Alert || n.NotificationType == Notification.NotificationTypes.Update) && n.Status != Notification.StatusTypes.Deleted);
										}
										else if (_ltListType == ListTypes.Push)
										{
												_lNotifications = _lNotifications.FindAll(n => n.NotificationType == Notification.NotificationTypes.Push && n.Status != Notification.StatusTypes.Deleted);
										}
										else
										{
												_lNotifications = _lNotifications.FindAll(n => n.Status != Notification.StatusTypes.Deleted);
										}
								}
						}
				}

				public override void OnSaveInstanceState(Bundle bOutState)
				{
						bOutState.PutString("ListType", _ltListType.Value.ToString());
						// The whole filtered list is stored so a restore can rebuild it without
						// touching preferences.
						String strNotifications = SerializationHelper.SerializeObject(_lNotifications);
						bOutState.PutString("Notifications", strNotifications);

						base.OnSaveInstanceState(bOutState);
				}

				public override void OnCreate(Bundle bSavedInstanceState)
				{
						// Keeps the soft keyboard hidden whenever this window takes focus.
						Activity.Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);

						base.OnCreate(bSavedInstanceState);

						// Must run before the adapter is built, because the adapter is given the
						// list that InitializeData assigns.
						InitializeData(bSavedInstanceState);

						_oAdapter = new NotificationListAdapter(Activity, _lNotifications);
						_oAdapter.OnNotificationDeleted += _oAdapter_OnNotificationDeleted;
						ListAdapter = _oAdapter;
				}

				public override void OnResume()
				{
						base.OnResume();

						Activity.SetTitle(Resource.String.notifications_page_title);
				}

				/// <summary>
				/// Deletes by ID in preferences, then reloads and refilters with the same rules as
				/// InitializeData. A profile without data or preferences makes the delete a no-op.
				/// </summary>
				void _oAdapter_OnNotificationDeleted(object sender, NotificationListAdapter.NotificationDeletedEventArgs e)
				{
						ContentProfile oContentProfile = new ContentProfileFactory().Construct();

						if (oContentProfile.IsDataAvailable && oContentProfile.IsPreferencesAvailable)
						{
								App.Current.Preferences.UpdateContentProfile(oContentProfile);

								App.Current.Preferences.DeleteNotification(e.ID);

								_lNotifications = App.Current.Preferences.GetNotifications();

								if (_ltListType == ListTypes.Local)
								{
										_lNotifications = _lNotifications.FindAll(n => (n.NotificationType == Notification.NotificationTypes.Alert || n.NotificationType == Notification.NotificationTypes.Update) && n.Status != Notification.StatusTypes.Deleted);
								}
								else if (_ltListType == ListTypes.Push)
								{
										_lNotifications = _lNotifications.FindAll(n => n.NotificationType == Notification.NotificationTypes.Push && n.Status != Notification.StatusTypes.Deleted);
								}
								else
								{
										_lNotifications = _lNotifications.FindAll(n => n.Status != Notification.StatusTypes.Deleted);
								}

								// The adapter is sent the new list object; NotifyDataSetChanged on
								// the UI thread then redraws the rows.
								_oAdapter.UpdateItems(_lNotifications);

								// Activity is null once the fragment is detached, so the UI
								// refresh is skipped while the stored data is still updated.
								if (Activity != null)
								{
										Activity.RunOnUiThread(() =>
										{
												_oAdapter.NotifyDataSetChanged();

												if (_tvEmpty != null)
												{
														if (_lNotifications != null && _lNotifications.Count > 0)
														{
																_tvEmpty.Visibility = ViewStates.Gone;
														}
														else
														{
																_tvEmpty.Visibility = ViewStates.Visible;
														}
												}
										});
								}
						}
				}

				public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
				{
						View vView = iInflater.Inflate(Resource.Layout.notification_list_fragment, vgContainer, false);

						AnalyticsScreenName = "Notifications Screen";

						View vDetailsFragment = Activity.FindViewById(Resource.Id.detail_fragment);
						IsDualPane = vDetailsFragment != null && vDetailsFragment.Visibility == ViewStates.Visible; // make sure dual pane layout is valid

						_tvEmpty = vView.FindViewById<TextView>(Resource.Id.tvEmpty);

						// Sets the empty text from the list loaded in OnCreate: for example, zero
						// notifications make it visible and three make it gone.
						if (Activity != null)
						{
								Activity.RunOnUiThread(() =>
								{
										if (_tvEmpty != null)
										{
												if (_lNotifications != null && _lNotifications.Count > 0)
												{
														_tvEmpty.Visibility = ViewStates.Gone;
												}
												else
												{
														_tvEmpty.Visibility = ViewStates.Visible;
												}
										}
								});
						}

						return vView;
				}

				public override void OnListItemClick(ListView lvListView, View vView, int iPosition, long lID)
				{
						// Read before the reload, so nSelected is the object from the old list;
						// the position must match the adapter rows.
						Notification nSelected = _lNotifications[iPosition];

						ContentProfile oContentProfile = new ContentProfileFactory().Construct();

						if (oContentProfile.IsDataAvailable && oContentProfile.IsPreferencesAvailable)
						{
								App.Current.Preferences.UpdateContentProfile(oContentProfile);

								// The status change is saved to preferences and then picked up by
								// the reload; Viewed items stay in the list because only Deleted
								// ones are filtered out.
								nSelected.Status = Notification.StatusTypes.Viewed;
								App.Current.Preferences.UpdateNotification(nSelected);

								_lNotifications = App.Current.Preferences.GetNotifications();

								if (_ltListType == ListTypes.Local)
								{
										_lNotifications = _lNotifications.FindAll(n => (n.NotificationType == Notification.NotificationTypes.Alert || n.NotificationType == Notification.NotificationTypes.Update) && n.Status != Notification.StatusTypes.Deleted);
								}
								else if (_ltListType == ListTypes.Push)
								{
										_lNotifications = _lNotifications.FindAll(n => n.NotificationType == Notification.NotificationTypes.Push && n.Status != Notification.StatusTypes.Deleted);
								}
								else
								{
										_lNotifications = _lNotifications.FindAll(n => n.Status != Notification.StatusTypes.Deleted);
								}

								_oAdapter.UpdateItems(_lNotifications);

								if (Activity != null)
								{
										Activity.RunOnUiThread(() =>
										{
												_oAdapter.NotifyDataSetChanged();

												if (_tvEmpty != null)
												{
														if (_lNotifications != null && _lNotifications.Count > 0)
														{
																_tvEmpty.Visibility = ViewStates.Gone;
														}
														else
														{
																_tvEmpty.Visibility = ViewStates.Visible;
														}
												}
										});
								}
						}

						// A non-empty deep link opens as an ActionView intent, and the dialog is
						// not shown; otherwise the dialog shows the notification.
						if (!String.IsNullOrEmpty(nSelected.DeepLink))
						{
								var oIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(nSelected.DeepLink));
								Context.StartActivity(oIntent);
						}
						else
						{
								FragmentTransaction ftTransaction = FragmentManager.BeginTransaction();

								NotificationDialog oDialog = new NotificationDialog(nSelected);
								// The dialog's button reports an update type and campground ID,
								// which the handler below turns into navigation.
								oDialog.OnNotificationButtonClicked += cidItemDialog_OnNotificationButtonClicked;
								oDialog.Show(ftTransaction, "NotificationDialog");
						}
				}

				#endregion
				#region Event Handlers

				/// <summary>
				/// Loads the fragment that matches the update type for the given campground.
				/// Activity also opens the full activities list, and any other update type does
				/// nothing.
				/// </summary>
				void cidItemDialog_OnNotificationButtonClicked(object sender, NotificationButtonEventArgs e)
				{
						if (e.UpdateType == Notification.UpdateTypes.Activity)
						{
								LoadFragment(new CampActivitiesFragment(e.CampgroundID, CampActivitiesFragment.ListTypes.All));
						}
						else if (e.UpdateType == Notification.UpdateTypes.Amenity)
						{
								LoadFragment(new CampAmenitiesFragment(e.CampgroundID));
						}
						else if (e.UpdateType == Notification.UpdateTypes.Attraction)
						{
								LoadFragment(new CampAttractionsFragment(e.CampgroundID));
						}
						else if (e.UpdateType == Notification.UpdateTypes.Campground)
						{
								LoadFragment(new CampDetailsFragment(e.CampgroundID));
						}
						else if (e.UpdateType == Notification.UpdateTypes.Event)
						{
								LoadFragment(new CampEventsFragment(e.CampgroundID));
						}
						else if (e.UpdateType == Notification.UpdateTypes.HotDeal)
						{
								LoadFragment(new CampHotDealsFragment(e.CampgroundID));
						}
				}

				#endregion
		}
}
