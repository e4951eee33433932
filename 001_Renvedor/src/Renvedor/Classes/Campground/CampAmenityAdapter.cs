using System;
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;

using Renvedor.Mobile.Models;
using Android.OS;

namespace Renvedor.Mobile.AL.Campground
{
    class CampAmenityAdapter : BaseAdapter<CampAmenityItem>
    {
		Context _cContext;
		LayoutInflater _liInflater;
        List<CampAmenityItem> _caItems;
        /// <summary>
        /// Holds left, top, right and bottom padding in that order; stays null until a cell is
        /// inflated by this adapter.
        /// </summary>
        int[] _iImagePadding;

		#region Constructor(s)
		public CampAmenityAdapter(Context cContext, List<CampAmenityItem> caItems)
		{
			this._cContext = cContext;
            this._caItems = caItems;

            this._liInflater = (LayoutInflater)cContext.GetSystemService(Context.LayoutInflaterService);
		}
		#endregion
		
		#region Public Overridden Method(s)
		public override View GetView(int iPosition, View vConvertView, ViewGroup vgParent)
		{
            View vwCell = vConvertView;

            var item = this._caItems[iPosition];
            if (item != null) {
                if (vConvertView == null) {
                    vwCell = this._liInflater.Inflate(Resource.Layout.cell_campground_amenity, vgParent, false);
                }

                TextView tvText = (TextView)vwCell.FindViewById(Resource.Id.tvText);
                if (tvText != null) {
                    tvText.Text = item.Text;
                }

                TextView tvImage = (TextView)vwCell.FindViewById (Resource.Id.tvImage);
                if (tvImage != null) {
                    // Padding is captured only from a newly inflated cell, so it holds the
                    // layout's values rather than padding altered by an earlier bind.
                    if (this._iImagePadding == null && vConvertView == null) {
                        this._iImagePadding = new int[] { tvImage.PaddingLeft, tvImage.PaddingTop, tvImage.PaddingRight, tvImage.PaddingBottom };
                    }
                    if (this._iImagePadding != null) {
                        tvImage.SetPadding(this._iImagePadding[0], this._iImagePadding[1], this._iImagePadding[2], this._iImagePadding[3]);
                    }
                    tvImage.SetBackgroundResource(item.DrawableResource);
                    // Cleared first so a recycled cell drops extra text from its previous row.
                    tvImage.Text = String.Empty;
                    if(!String.IsNullOrEmpty(item.AdditionalText)) {
                        tvImage.Text = item.AdditionalText;
                        if(item.Text == "Max Amp") {
                            // This override lasts only until the cell is bound again, when the
                            // recorded padding is restored.
                            tvImage.SetPadding(5, 0, 5, 17);
                        }
                    }
                }
            }

			return vwCell;
		}

        public override long GetItemId(int iPosition)
		{
			return iPosition;
		}
		
        public override int Count
		{
			get {
                return this._caItems.Count;
			}
		}
		
        public override CampAmenityItem this[int iPosition]
		{
			get {
                return this._caItems[iPosition];
			} 
		}
        #endregion
    }

    /// <summary>
    /// Plain data for one amenity row, filled only through the constructor.
    /// </summary>
    class CampAmenityItem
    {
        public int DrawableResource;
        public string Text;
        public string AdditionalText;

		public CampAmenityItem (string sText, string sAdditionalText, int iDrawable)
		{
            this.Text = sText;
            this.AdditionalText = sAdditionalText;
			this.DrawableResource = iDrawable;
		}
    }
}
