/*
 * Loads offer categories on a background thread, puts an "All Categories" entry first, and opens a
 * merchant list fragment filtered by either a tapped category or the criteria entered in a search
 * dialog. OnCreate builds the adapter and starts the load. OnCreateView finds the progress bar and
 * empty-text views, which the loader then toggles through RunOnUiThread, and wires the search
 * button. The search dialog is kept in a static field: OnResume and OnPause attach and detach its
 * handler, and the handler clears the field after navigating. Both paths pass their criteria to
 * OfferMerchantListFragment in a Bundle through LoadFragment.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;


using Renvedor.Mobile.Models;
using Renvedor.Mobile.AL;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.AL.Helpers;
using Renvedor.Mobile.AL.Offers;
using Android.Support.V4.App;

namespace Renvedor.AndroidApp
{
		public class OfferCategoriesFragment : ListFragmentBase
		{
				#region Fields

				/// <summary>
				/// Null until a load succeeds. Afterwards it is the same list the adapter shows, so
				/// a list position indexes it directly, and index 0 is the inserted "All
				/// Categories" entry.
				/// </summary>
				private List<Category> _lList;

				private View _vView;

				private OfferMerchantListFragment _fFragment = new OfferMerchantListFragment();
				private Bundle _bArguments = new Bundle();

				/// <summary>
				/// Static, so every instance of this fragment shares it. It is set when the search
				/// button is clicked and reset to null once a search is handled.
				/// </summary>
				public static OffersSearchDialog _oDialog;

				private Renvedor.Mobile.AL.Offers.OfferCategoryListAdapter _oAdapter = null;

				private ProgressBar _pbProgressBar;
				private TextView _tvEmpty;

				#endregion
				#region Methods

				/// <summary>
				/// Network work runs on a new thread. Every view change is posted back with
				/// RunOnUiThread, and each post first checks that the fragment still has an
				/// Activity.
				/// </summary>
				private void LoadCategories()
				{
						try
						{
								Thread oLoadThread = new Thread(new ThreadStart(() =>
								{
										DeviceProfile oDeviceProfile = new Renvedor.Mobile.AL.Factories.DeviceProfileFactory().Construct();

										if (oDeviceProfile.HasConnection)
										{
												if (Activity != null)
												{
														Activity.RunOnUiThread(() =>
														{
																// OnCreate starts the load before OnCreateView
																// assigns the views, so the views can still be null
																// here.
																if (_pbProgressBar != null)
																{
																		_pbProgressBar.Visibility = ViewStates.Visible;
																}
														});
												}

												try
												{
														ObveTiaBLL oBLL = new ObveTiaBLL(new DeviceProfileFactory());

														Categories cCategories = oBLL.GetCategories();

														if (cCategories != null && cCategories.CategoryList != null)
														{
																// Adds a synthetic entry with CategoryID 0.
																// OnListItemClick turns this title into an empty
																// category, which means no category filter.
																cCategories.CategoryList.Insert(0, new Category { CategoryID = 0, SubCategories = null, Title = "All Categories" });

																_lList = cCategories.CategoryList;

																if (Activity != null)
																{
																		Activity.RunOnUiThread(() =>
																		{
																				_oAdapter.UpdateItems(cCategories.CategoryList);
																				_oAdapter.NotifyDataSetChanged();
																		});

																		// Posted after the adapter update, so it runs once
																		// the list has been refreshed.
																		Activity.RunOnUiThread(() =>
																		{
																				if (_pbProgressBar != null)
																				{
																						_pbProgressBar.Visibility = ViewStates.Gone;
																				}

																				if (_tvEmpty != null)
																				{
																						// On this path the list holds at least the inserted
																						// entry, so the count is 1 or more.
																						if (_lList != null && _lList.Count > 0)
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
												catch (Exception)
												{
														// If fetching the categories throws, the spinner is
														// hidden and the empty text is shown.
														if (Activity != null)
														{
																Activity.RunOnUiThread(() =>
																{
																		if (_pbProgressBar != null)
																		{
																				_pbProgressBar.Visibility = ViewStates.Gone;
																		}

																		if (_tvEmpty != null)
																		{
																				_tvEmpty.Visibility = ViewStates.Visible;
																		}
																});
														}
												}
										}
										else
										{
												if (Activity != null)
												{
														Activity.RunOnUiThread(() =>
														{
														});
												}
										}
								}))
								{
										IsBackground = false
								};
								oLoadThread.Start();
						}
						catch (Exception)
						{
								if (Activity != null)
								{
										Activity.RunOnUiThread(() =>
										{
										});
								}
						}
				}
				#endregion

				#region Fragment Events

				public override void OnCreate(Bundle bSavedInstanceState)
				{
						base.OnCreate(bSavedInstanceState);

						_oAdapter = new OfferCategoryListAdapter(Activity, _lList);
						ListAdapter = _oAdapter;

						InitializeData();
				}

				#endregion
				#region Initialization Methods

				private void InitializeData()
				{
						AnalyticsScreenName = "Offer Categories";

						LoadCategories();
				}

				#endregion

				#region Activity Events

				public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
				{
						_vView = iInflater.Inflate(Resource.Layout.list_offer_categories_fragment, vgContainer, false);

						AnalyticsScreenName = "Offer Categories";

						_pbProgressBar = (ProgressBar)_vView.FindViewById(Resource.Id.pbLoading);
						_tvEmpty = _vView.FindViewById<TextView>(Resource.Id.tvEmpty);

						Button btnSearch = _vView.FindViewById<Button>(Resource.Id.btnSearch);
						if (btnSearch != null)
						{
								// Each click makes a new dialog, replaces the static field and
								// subscribes the handler before showing the dialog.
								btnSearch.Click += (object a, EventArgs c) =>
								{
										Android.Support.V4.App.FragmentTransaction f = FragmentManager.BeginTransaction();
										_oDialog = new OffersSearchDialog();
										Bundle _oArgs = new Bundle();
										_oDialog.Arguments = _oArgs;
										_oDialog.SearchEntered += oDialog_SearchEntered;
										_oDialog.Show(f, "OffersSearchDialog");
								};
						}

						return _vView;
				}

				public override void OnResume()
				{
						base.OnResume();

						Activity.SetTitle(Resource.String.offers_page_title);

						// The handler is attached again for a dialog that is still open, matching
						// the detach in OnPause.
						if (_oDialog != null)
						{
								_oDialog.SearchEntered += oDialog_SearchEntered;
						}
				}

				public override void OnPause()
				{
						base.OnPause();

						if (_oDialog != null)
						{
								_oDialog.SearchEntered -= oDialog_SearchEntered;
						}
				}

				#endregion
				#region Event Handlers

				/// <summary>
				/// The criteria are stored twice: globally as App.Current.OfferMerchantFilter, and
				/// in the new fragment's arguments.
				/// </summary>
				void oDialog_SearchEntered(object sender, SearchEnteredEventArgs e)
				{
						_fFragment = new OfferMerchantListFragment();
						_bArguments = new Bundle();
						App.Current.OfferMerchantFilter = new OfferMerchantFilter
						{
								Distance = e.Distance,
								Category = e.Category,
								OfferType = e.OfferType,
								SearchLocation = e.SearchLocation,
								SearchTerm = e.SearchTerm
						};

						_bArguments.PutString("SearchTerm", e.SearchTerm);
						_bArguments.PutString("SearchLocation", e.SearchLocation);
						// A latitude or longitude of 0 counts as not given, so its key is left out
						// of the Bundle. For example, with Latitude 0 and Longitude 5, only
						// "Longitude" is added.
						if (e.Latitude != 0)
						{
								_bArguments.PutDouble("Latitude", e.Latitude);
						}
						if (e.Longitude != 0)
						{
								_bArguments.PutDouble("Longitude", e.Longitude);
						}
						_bArguments.PutString("Category", e.Category);
						_bArguments.PutInt("Distance", e.Distance);
						_bArguments.PutString("OfferType", e.OfferType);

						_fFragment.Arguments = _bArguments;

						LoadFragment(_fFragment);

						// Clearing the static field stops OnResume and OnPause from re-attaching
						// to this finished dialog.
						_oDialog = null;
				}

				/// <summary>
				/// A tap gives a default search with only the category set: empty term, location
				/// and offer type, and a distance of 25.
				/// </summary>
				public override void OnListItemClick(ListView lvListView, View vView, int iPosition, long lID)
				{
						String strCategory = _lList[iPosition].Title;

						// Tapping position 0 ("All Categories") sends Category "". Any other title
						// is sent unchanged.
						if (strCategory == "All Categories")
						{
								strCategory = "";
						}

						OfferMerchantListFragment fFragment = new OfferMerchantListFragment();
						Bundle bArguments = new Bundle();

						bArguments.PutString("SearchTerm", "");
						bArguments.PutString("SearchLocation", "");
						bArguments.PutString("Category", strCategory);
						bArguments.PutInt("Distance", 25);
						bArguments.PutString("OfferType", "");

						fFragment.Arguments = bArguments;

						LoadFragment(fFragment);
				}

				#endregion
		}
}
