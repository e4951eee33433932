using Renvedor.AndroidApp;

using Fragment = Android.Support.V4.App.Fragment;

namespace Renvedor.Mobile.AL
{
	/// <summary>
	/// Base of the activities hosting fragments in a primary and an optional secondary frame
	/// </summary>
	public abstract class FragmentActivityBase : ActivityBase
	{
		#region Properties

		public bool IsDualPane { get; set; }

		#endregion

		#region Public Methods

		public void LoadFragment(Fragment fFragment)
		{
			SupportFragmentManager.BeginTransaction().Replace(Resource.Id.PrimaryFrame, fFragment).AddToBackStack(null).Commit();
		}

		public void LoadSecondaryFragment(Fragment fFragment)
		{
			SupportFragmentManager.BeginTransaction().Replace(Resource.Id.SecondaryFrame, fFragment).AddToBackStack(null).Commit();
		}

		#endregion
	}
}
