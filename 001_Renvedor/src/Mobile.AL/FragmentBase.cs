using Android.Gms.Analytics;

using Renvedor.AndroidApp;

using Fragment = Android.Support.V4.App.Fragment;

namespace Renvedor.Mobile.AL
{
	/// <summary>
	/// Base of the fragments shown in the primary or secondary frame of the main activity
	/// </summary>
	public class FragmentBase : Fragment
	{
		#region Properties

		public bool IsDualPane { get; set; }

		public string AnalyticsScreenName
		{
			set
			{
				App.Current.AnalyticsTracker.SetScreenName(value);
				App.Current.AnalyticsTracker.Send(new HitBuilders.ScreenViewBuilder().Build());
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Loads a fragment beside this one (dual pane) or in its place
		/// </summary>
		public void LoadFragment(Fragment fFragment)
		{
			if (IsDualPane)
			{
				LoadSecondaryFragment(fFragment);
			}
			else
			{
				LoadMainFragment(fFragment);
			}
		}

		public void LoadMainFragment(Fragment fFragment)
		{
			FragmentManager.BeginTransaction().Replace(Resource.Id.PrimaryFrame, fFragment).AddToBackStack(null).Commit();
		}

		public void LoadSecondaryFragment(Fragment fFragment)
		{
			FragmentManager.BeginTransaction().Replace(Resource.Id.SecondaryFrame, fFragment).AddToBackStack(null).Commit();
		}

		public void LoadFragments(Fragment fPrimaryFragment, Fragment fSecondaryFragment)
		{
			FragmentManager.BeginTransaction().Replace(Resource.Id.PrimaryFrame, fPrimaryFragment).Replace(Resource.Id.SecondaryFrame, fSecondaryFragment).AddToBackStack(null).Commit();
		}

		#endregion
	}
}
