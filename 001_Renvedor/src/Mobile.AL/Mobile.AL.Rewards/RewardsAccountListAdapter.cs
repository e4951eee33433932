using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Renvedor.Mobile.Models;
using Firebase.Messaging;

namespace Renvedor.Mobile.AL.Rewards
{
	internal class RewardsAccountListAdapter : BaseAdapter<VkrAccount>
	{
		#region Constants and Fields

		private Context _cContext;

		private LayoutInflater _liInflater;

		private List<VkrAccount> _lList = new List<VkrAccount>();

		private Dictionary<View, VkrAccount> _dRows = new Dictionary<View, VkrAccount>();

		private global::Renvedor.AndroidApp.RewardsAccountFragment _fFragment;
		#endregion

		public event EventHandler<RewardsAccountDeletedEventArgs> AccountDeleted = delegate {};

		#region Constructors

		/// <summary>
		/// Creates a new instance of the Rewards Account List Adapter object
		/// </summary>
		/// <param name="fFragment">Owning fragment</param>
		/// <param name="cContext">Context</param>
		/// <param name="lAccounts">List of accounts</param>
		public RewardsAccountListAdapter(global::Renvedor.AndroidApp.RewardsAccountFragment fFragment, Context cContext, List<VkrAccount> lAccounts)
		{
			_cContext = cContext;
			_lList = lAccounts;
			_fFragment = fFragment;
			_liInflater = (LayoutInflater) cContext.GetSystemService ("layout_inflater");
	
		}
		#endregion

		public void UpdateAccounts (List<VkrAccount> lAccounts)
		{
			_lList = lAccounts;
		}

		#region BaseAdapter Methods

		public override View GetView (int iPosition, View vConvertView, ViewGroup vgParent)
		{
			// Create new view if null was sent in
			View vView = vConvertView;

			// Get account from list
			VkrAccount oObject = _lList [iPosition];

			// Verify object isn't null
			if (oObject != null) 
			{
				// Initialize new view if needed
				if (vView == null) 
				{
					// Inflate new view
					vView = _liInflater.Inflate (Resource.Layout.VkrAccountListRow, vgParent, false);

					// Delete button
					vView.FindViewById<ImageButton>(Resource.Id.accounts_deletebutton).Click += (a, c) =>
					{
						oObject = _dRows[vView];
						try
						{
							if (string.Equals(oObject.CardNumber, "0DEVAC", StringComparison.OrdinalIgnoreCase))
							{
								FirebaseMessaging.Instance.UnsubscribeFromTopic("dev-android");
							}
						}
						catch (Exception)
						{
						}

						// Remove from list
							this.AccountDeleted.Invoke(this, new RewardsAccountDeletedEventArgs () { VkrNumber = oObject.CardNumber, ID = oObject.ID });
						};
				}
				_dRows[vView] = oObject;

				TextView cgName = (TextView)vView.FindViewById (Resource.Id.accounts_number);
				if (cgName != null) 
				{		
					cgName.Text = oObject.CardNumber;
				}

				TextView createdDate = (TextView)vView.FindViewById (Resource.Id.accounts_subtext);
				if (createdDate != null) 
				{		

					createdDate.Text = _cContext.GetString (Resource.String.rw_exp_date_label) + " - " + oObject.ExpirationDate.ToShortDateString ();
				}

			}

			return vView;
		}

		/// <summary>
		/// Gets the item id
		/// </summary>
		/// <returns>The item id</returns>
		/// <param name="iPosition">I position.</param>
		public override long GetItemId(int iPosition)
		{ 
			return iPosition;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the count
		/// </summary>
		/// <value>The count</value>
		public override int Count {
			get {
				// Check for null
				if (_lList != null)
				{
					return _lList.Count;
				}

				return 0;
			}
		}

		/// <summary>
		/// Gets the specified item
		/// </summary>
		/// <value>The this[int position].</value>
		public override VkrAccount this[int iPosition]
		{
			get 
			{ 
				// Check for null
				if(_lList != null)
				{
					return _lList[iPosition]; 
				}

				return null;
			}
		}
		#endregion
	}

	public class RewardsAccountDeletedEventArgs : EventArgs
	{
		public string VkrNumber;
		public int ID;
	}
}
