using System;

using Android.Support.V7.App;

using Renvedor.AndroidApp;

using Fragment = Android.Support.V4.App.Fragment;

namespace Renvedor.Mobile.AL
{
	/// <summary>
	/// Base of the activities hosting fragments in a primary and an optional secondary frame
	/// </summary>
	public abstract class FragmentActivityBase : AppCompatActivity
	{
		#region Fields

		private EventHandler<EventArgs> _ehInitializedIncremented;

		#endregion

		#region Properties

		public bool IsDualPane { get; set; }

		#endregion

		#region Activity Methods

		protected override void OnResume()
		{
			base.OnResume();

			if (!App.Current.IsInitialized && _ehInitializedIncremented == null)
			{
				_ehInitializedIncremented = delegate(object s, EventArgs e)
				{
					if (App.Current.IsInitialized)
					{
						UnsubscribeToInitialization();
						RunOnUiThread(FinishedInitializing);
					}
				};
				App.Current.InitializedIncremented += _ehInitializedIncremented;
			}
		}

		protected override void OnPause()
		{
			base.OnPause();
			UnsubscribeToInitialization();
		}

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

		#region Protected Methods

		/// <summary>
		/// Called once the application has finished initializing
		/// </summary>
		protected virtual void FinishedInitializing()
		{
		}

		private void UnsubscribeToInitialization()
		{
			if (_ehInitializedIncremented != null)
			{
				App.Current.InitializedIncremented -= _ehInitializedIncremented;
				_ehInitializedIncremented = null;
			}
		}

		#endregion
	}
}
