/*
 * Shows a dialog where the user adds a rewards account by entering a card number and password.
 * OnCreate keeps the fragment instance across activity re-creation, and OnDestroyView and OnStart
 * adjust the dialog around that. OnCreateView wires a cancel button, three HTML links that only
 * log analytics events, and an add button. The add button disables itself and starts a worker
 * thread that checks the connection and for duplicates, calls VkrMemberLogin, stores the returned
 * account, caches a card image, raises AccountAdded and dismisses. Every message back to the
 * screen goes through Activity.RunOnUiThread and is skipped when Activity is null.
 */
using System;
using System.Threading;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Text;
using Android.Text.Method;

using Renvedor.Mobile.Models;
using Renvedor.Mobile.AL.Campground;
using Firebase.Messaging;
using Renvedor.Mobile.AL.Factories;

namespace Renvedor.Mobile.AL.Rewards
{
	/// <summary>
	/// AccountAdded fires from the worker thread only after the new account has been added to
	/// preferences and its card image generated, so handlers can read it from preferences.
	/// </summary>
	public class RewardsAccountAddDialog : RenvedorDialog
	{
		#region Events
		/// <summary>
		/// Fires when an account is added successfully
		/// </summary>
		public event EventHandler<EventArgs> AccountAdded = delegate { };

		#endregion

		#region System Overrides
		/// <summary>
		/// On save instance state
		/// </summary>
		/// <param name="bOutState">State to save</param>
		public override void OnSaveInstanceState(Bundle bOutState)
		{
			// Nothing of its own goes into the bundle, so the typed card number and password are
			// not saved by this method.
			base.OnSaveInstanceState(bOutState);
		}
	
		/// <summary>
		/// Occurs when the dialog is created
		/// </summary>
		/// <param name="bSavedInstanceState">Saved state bundle</param>
		public override void OnCreate(Bundle bSavedInstanceState)
		{
			base.OnCreate(bSavedInstanceState);
			// A retained instance survives activity re-creation, such as a rotation, so the dialog
			// and its running worker thread stay tied to one fragment object.
			this.RetainInstance = true;
		}

		public override void OnDestroyView()
		{
			// With a retained instance, clearing the dismiss message stops the dialog from
			// dismissing itself when its view is torn down during a configuration change.
			if (this.Dialog != null && RetainInstance)
				this.Dialog.SetDismissMessage (null);
			base.OnDestroyView ();
		}

		public override void OnStart()
		{
			// The title is set here because the Dialog object exists by OnStart; the null check
			// covers the case where the fragment is shown without a dialog.
			if(this.Dialog != null)
				this.Dialog.SetTitle (Resource.String.tit_rw_add_vkr_account);
			
			base.OnStart ();
		}

		public override Dialog OnCreateDialog (Bundle bSavedInstanceState)
		{
			return base.OnCreateDialog (bSavedInstanceState);
		}

		/// <summary>
		/// Occurs when the dialog's view is created
		/// </summary>
		/// <returns>The create view.</returns>
		/// <param name="iInflater">Layout inflater</param>
		/// <param name="vgContainer">View group container</param>
		/// <param name="bSavedInstanceState">Saved state bundle</param>
		public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
		{
			// All later FindViewById calls, including those inside the click handlers, search this
			// view.
			View vView = iInflater.Inflate(Resource.Layout.RewardsAccountAdd, vgContainer, true);

			// Analytics
			AnalyticsScreenName = "Add VKR Account Screen";

			// Cancel Button
			vView.FindViewById<Button>(Resource.Id.rewards_add_cancelbtn).Click += (object a, EventArgs c) => 
			{
				try
				{
					((AndroidApp.App)Renvedor.AndroidApp.App.Current).AnalyticsTracker.Send(new global::Android.Gms.Analytics.HitBuilders.EventBuilder().SetCategory("Value Kard Rewards").SetAction("Button Click: Cancel").SetLabel("Rewards Screen").Build());
				}
				catch (Exception)
				{
					throw;
				}

				// Dismiss runs even if sending the analytics event succeeds or is skipped; an
				// exception from the tracker is rethrown before this point.
				if (this.Dialog != null)
				{
					this.Dialog.Dismiss();
				}
			};

			// Password Forgotten Link
			TextView tvForgotLink = (TextView)vView.FindViewById(Resource.Id.rewards_add_forgotlink);
			if (tvForgotLink != null)
			{
				tvForgotLink.Clickable = true;
				// LinkMovementMethod makes the anchors in the HTML string resource open on tap;
				// the Click handler below only records an analytics event.
				tvForgotLink.MovementMethod = LinkMovementMethod.Instance;
				tvForgotLink.TextFormatted = Html.FromHtml (GetString (Resource.String.rw_add_forgot_ur_pswrd_link));
				tvForgotLink.Click += (a, c) => 
				{
					try
					{
						((AndroidApp.App)Renvedor.AndroidApp.App.Current).AnalyticsTracker.Send(new global::Android.Gms.Analytics.HitBuilders.EventBuilder().SetCategory("Value Kard Rewards").SetAction("Button Click: Forgot Password").SetLabel("Rewards Screen").Build());
					}
					catch (Exception)
					{
						throw;
					}
				};
			}
			// Register Account Link
			TextView tvRegisterLink = (TextView)vView.FindViewById(Resource.Id.rewards_add_registerlink);
			if(tvRegisterLink != null)
			{
				tvRegisterLink.Clickable = true;
				tvRegisterLink.MovementMethod = LinkMovementMethod.Instance;
				// Same pattern as the forgot-password link: the HTML resource supplies the target
				// and the handler only logs.
				tvRegisterLink.TextFormatted = Html.FromHtml (GetString (Resource.String.rw_add_register_account_link));
				tvRegisterLink.Click += (a, c) =>
				{
					try
					{
						((AndroidApp.App)global::Renvedor.AndroidApp.App.Current).AnalyticsTracker.Send(new global::Android.Gms.Analytics.HitBuilders.EventBuilder().SetCategory("Value Kard Rewards").SetAction("Button Click: Register Account").SetLabel("Rewards Screen").Build());
					}
					catch (Exception)
					{
						throw;
					}
				};
			}
			// Purchase Membership Link
			TextView tvPurchaseMembershipLink = (TextView)vView.FindViewById(Resource.Id.rewards_add_purchaselink);
			if(tvPurchaseMembershipLink != null)
			{
				tvPurchaseMembershipLink.Clickable = true;
				tvPurchaseMembershipLink.MovementMethod = LinkMovementMethod.Instance;
				// Same pattern again, with its own analytics action label.
				tvPurchaseMembershipLink.TextFormatted = Html.FromHtml (GetString (Resource.String.rw_add_purchase_membership_link));
				tvPurchaseMembershipLink.Click += (a, c) =>
				{
					try
					{
						((AndroidApp.App)Renvedor.AndroidApp.App.Current).AnalyticsTracker.Send(new global::Android.Gms.Analytics.HitBuilders.EventBuilder().SetCategory("Value Kard Rewards").SetAction("Button Click: Purchase Membership").SetLabel("Rewards Screen").Build());
					}
					catch (Exception)
					{
						throw;
					}
				};
			}

			// Progress bar
			ProgressBar pbProgressBar = (ProgressBar)vView.FindViewById(Resource.Id.rewardsadd_progressbar);

			// Login Button
			Button btnAdd = vView.FindViewById<Button> (Resource.Id.rewards_add_accountbtn);
			// Login button
			btnAdd.Click += delegate
			{
				// These views are looked up on each tap, and the worker thread below uses them
				// through the closure.
				var tvErrorMessage = vView.FindViewById<TextView> (Resource.Id.rewards_add_error_message);

				var etLogin = vView.FindViewById<EditText> (Resource.Id.rewards_add_cardnumber);
				var etPassword = vView.FindViewById<EditText> (Resource.Id.rewards_add_password);

				// Hide error message
				if (this.Activity != null)
				{
					// Run on UI thread
					this.Activity.RunOnUiThread (new Action (() => 
						{			
							tvErrorMessage.Visibility = ViewStates.Gone;
							// The button stays disabled while the worker thread runs, so a second
							// tap cannot start a parallel login; every path below re-enables it on
							// the UI thread.
							btnAdd.Enabled = false;
						}));
				}

				// This try only guards creating and starting the thread; exceptions inside the
				// thread are caught by the inner handler.
				try
				{
					// Start server call thread
					new Thread (new ThreadStart (() => 
						{

							// Get device profile
							DeviceProfile dpProfile = new Factories.DeviceProfileFactory().Construct();

							// Verify we have a connection
							if (dpProfile.HasConnection)
							{
								// Any exception from the service, the analytics call or account
								// storage lands in the catch below and shows the generic login
								// error.
								try
								{
									// Make server call

									using (var oService = new global::Renvedor.RewardServices.RewardServices())
									{
										if (etLogin != null && etPassword != null)
										{
											// Get login and password from forms
											string sLogin = etLogin.Text;
											// Both values are read on the worker thread, after the
											// button was disabled.
											string sPassword = etPassword.Text;

											try
											{
												((AndroidApp.App)Renvedor.AndroidApp.App.Current).AnalyticsTracker.Send(new global::Android.Gms.Analytics.HitBuilders.EventBuilder().SetCategory("Value Kard Rewards").SetAction("Button Click: Login").SetLabel("Rewards Screen").Build());
											}
											catch (Exception)
											{
												throw;
											}

											// Valid data presented?
											if ( !string.IsNullOrEmpty(sLogin) && !string.IsNullOrEmpty(sPassword) )
											{
												// Get content profile
												ContentProfile cpProfile = new ContentProfileFactory().Construct();

												// Update preferences
												AndroidApp.App.Current.Preferences.UpdateContentProfile(cpProfile);

												// Check for duplicate account
												if (AndroidApp.App.Current.Preferences.VkrAccountExists (sLogin))
												{
													// The login already exists in preferences, so no
													// server call is made and only the duplicate message
													// is shown.
													if (this.Activity != null)
													{
														// Run on UI thread
														this.Activity.RunOnUiThread (new Action (() => 
															{

																tvErrorMessage.Text = GetString (Resource.String.rw_account_already_exists);
																tvErrorMessage.Visibility = ViewStates.Visible;
															}));
													}
												}
												else
												{
													// Show progress
													if (this.Activity != null)
													{
														// Run on UI thread
														this.Activity.RunOnUiThread (new Action (() => 
															{

																// Show progress
																if (pbProgressBar != null)
																	pbProgressBar.Visibility = ViewStates.Visible;
															}));
													}

													// Make rewards login call to server
													var vmrResult = oService.VkrMemberLogin(dpProfile.ApiKey, dpProfile.DeviceID, sLogin, sPassword);

													// Process results
													if (vmrResult != null)
													{
														// Check for error
														if (string.IsNullOrEmpty(vmrResult.ErrorMessage))
														{
																// Create and populate VKR account object
																var vaVkrAccount = new VkrAccount ();
																// The account is built from the member data the
																// server returned.
																vaVkrAccount = VkrAccountFactory.Construct (vmrResult.VkrMember);

																// Set other properties not provided from the web service
												              	vaVkrAccount.DateStored = DateTime.Now;
												              	// The entered password is stored on the account
												              	// together with the time it was added, since the
												              	// service result does not supply them.
												              	vaVkrAccount.Password = sPassword;

																// Subscribe to VKR message topic
																if (string.Equals(sLogin, "0DEVAC", StringComparison.OrdinalIgnoreCase))
																{
																	// Only a login equal to this one card number,
																	// ignoring case, subscribes to the topic; failures
																	// are swallowed so they never stop the account from
																	// being added, and RewardsAccountListAdapter
																	// unsubscribes the same card number on delete.
																	try
																	{
																		FirebaseMessaging.Instance.SubscribeToTopic("dev-android");
																	}
																	catch (Exception)
																	{
																	}
																}

																// Get content profile
																var cpContentProfile = new ContentProfileFactory().Construct();

																// Update preferences if available
																if (cpContentProfile.IsPreferencesAvailable)
																{

																	// Order matters: the account is stored first, then
																	// the card front image is generated and cached, then
																	// listeners are told and the dialog closes.
																	AndroidApp.App.Current.Preferences.AddVkrAccount (vaVkrAccount);

																	// Create card image files and cache
																	new RewardsCardHelper (this.Activity.ApplicationContext, vaVkrAccount.MembershipLevel, vaVkrAccount.PrimaryInformation.FirstName, vaVkrAccount.PrimaryInformation.LastName, vaVkrAccount.CardNumber, DateTime.Now).GenerateCardFrontIfNeededAndCache (global::Renvedor.Mobile.AL.Rewards.RewardsCardHelper.GetFrontImageResource (vaVkrAccount.MembershipLevel));

																	// Send event announcing we've added an account
																	this.AccountAdded.Invoke (this, new EventArgs ());

																	// Dismiss this dialog
																	if (this.Dialog != null)
																		this.Dialog.Dismiss();

																}
																else
																{

																	// Preferences are unavailable, so the account is not
																	// saved and the tracking-off message is shown
																	// instead.
																	if (this.Activity != null)
																	{
																		// Run on UI thread
																		this.Activity.RunOnUiThread (new Action (() => 
																			{

																				tvErrorMessage.Text = GetString (Resource.String.rw_add_tracking_off);
																				tvErrorMessage.Visibility = ViewStates.Visible;
																			}));
																	}
																}
															}
														else
														{
															if (this.Activity != null)
															{
																// Run on UI thread
																this.Activity.RunOnUiThread (new Action (() => 
																	{

																		// The server's own error text is shown as-is.
																		tvErrorMessage.Text = vmrResult.ErrorMessage;
																		tvErrorMessage.Visibility = ViewStates.Visible;
																	}));

															}
														}
													}
													else
													{
														if (this.Activity != null)
														{
															// Run on UI thread
															this.Activity.RunOnUiThread (new Action (() => 
															{

																// A null result from VkrMemberLogin is treated as a
																// failed login.
																tvErrorMessage.Text = GetString (Resource.String.rw_login_error);
																tvErrorMessage.Visibility = ViewStates.Visible;
															}));
														}
													}
												}
											}
											else
											{
												if (this.Activity != null)
												{
													this.Activity.RunOnUiThread (new Action (() => 
														{
															// An empty card number or password never reaches the
															// server.
															tvErrorMessage.Text = GetString (Resource.String.login_profile_not_complete);
															tvErrorMessage.Visibility = ViewStates.Visible;
														}));
												}
											}

											// Re-enable the button and hide progress
											if (this.Activity != null)
											{
												// Runs after every branch above, including success
												// and the duplicate case, to end the progress state.
												this.Activity.RunOnUiThread (new Action (() => 
												{

													if (pbProgressBar != null)
														btnAdd.Enabled = true;
												
														if (pbProgressBar != null)
															pbProgressBar.Visibility = ViewStates.Gone;
												}));
											}
										}
									}
								}
								catch (Exception)
								{
									if (this.Activity != null)
									{
										this.Activity.RunOnUiThread (new Action (() => 
											{
												// Unlike the finishing block above, this path
												// re-enables the button directly before showing the
												// generic error.
												btnAdd.Enabled = true;
												tvErrorMessage.Text = GetString (Resource.String.rw_login_error);
												tvErrorMessage.Visibility = ViewStates.Visible;
											}));
									}
								}
							}
							else
							{
								if (this.Activity != null)
								{
									this.Activity.RunOnUiThread (new Action (() => 
										{
											// Without a connection no service object is created
											// and the user is asked to connect.
											btnAdd.Enabled = true;
											tvErrorMessage.Text = GetString (Resource.String.profile_connection_needed);
											tvErrorMessage.Visibility = ViewStates.Visible;
										}));
								}
							}
						})).Start ();
				}
				catch (Exception)
				{
					if (this.Activity != null) 
					{
						// Run on UI thread
						this.Activity.RunOnUiThread (new Action (() => 
							{	
								// Reached only when the thread itself could not be created or
								// started.
								btnAdd.Enabled = true;
								tvErrorMessage.Text = GetString (Resource.String.rw_login_error);
								tvErrorMessage.Visibility = ViewStates.Visible;
							}));
					}
				}
			};
		
			// The view is returned at once; the login work happens later on the worker thread when
			// the add button is tapped.
			return vView;
		}
	
		/// <summary>
		/// Occurs when the dialog resumes
		/// </summary>
		public override void OnResume()
		{
			base.OnResume();
		}
			
		/// <summary>
		/// Dispose the specified disposing.
		/// </summary>
		/// <param name="disposing">Whether or not we're disposing</param>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		#endregion
	}
}
