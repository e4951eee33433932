/*
 * Adapts a list of MenuItem to a list view, showing each as the platform single-line text row with
 * its icon on the left; header items are drawn the same way but cannot be clicked.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;

namespace Renvedor.Mobile.AL.Menu
{
	/// <summary>
	/// Fly-out menu adapter
	/// </summary>
	public class MenuAdapter : BaseAdapter<MenuItem>
	{
		#region Fields

		private LayoutInflater _liInflater;
		private List<MenuItem> _lmiMenuItems;

		#endregion

		#region Constructors

		public MenuAdapter(Context cContext, List<MenuItem> lmiMenuItems)
		{
			_liInflater = (LayoutInflater)cContext.GetSystemService(Context.LayoutInflaterService);
			_lmiMenuItems = lmiMenuItems;
		}

		#endregion

		#region BaseAdapter Methods

		public override View GetView(int iPosition, View vConvertView, ViewGroup vgParent)
		{
			MenuItem miItem = _lmiMenuItems[iPosition];
			// A recycled row is reused as is; the cast relies on that layout's root being a
			// TextView.
			TextView tvView = (TextView)(vConvertView ?? _liInflater.Inflate(Android.Resource.Layout.SimpleListItem1, vgParent, false));

			tvView.Text = miItem.Title;
			// Icon is a drawable resource id; 0 leaves the row without an image.
			tvView.SetCompoundDrawablesWithIntrinsicBounds(miItem.Icon, 0, 0, 0);

			return tvView;
		}

		public override bool IsEnabled(int iPosition)
		{
			return !_lmiMenuItems[iPosition].IsHeader;
		}

		public override long GetItemId(int iPosition)
		{
			// Positions double as ids, so ids do not follow items when the list is replaced.
			return iPosition;
		}

		public override int Count
		{
			get { return _lmiMenuItems.Count; }
		}

		public override MenuItem this[int iPosition]
		{
			get { return _lmiMenuItems[iPosition]; }
		}

		#endregion

		#region Public Methods

		public void UpateMenuItems(List<MenuItem> lmiMenuItems)
		{
			// Only swaps the reference; no change notification is raised here.
			_lmiMenuItems = lmiMenuItems;
		}

		#endregion
	}
}
