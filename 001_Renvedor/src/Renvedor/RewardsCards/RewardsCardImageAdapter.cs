/*
 * Feeds rewards-card images to an adapter-backed view. The constructor stores the cardholder
 * details, upper-casing the type and number, and caches a layout inflater. GetView reuses or
 * inflates a VkrCard layout and fills its image. At position 0 it asks RewardsCardHelper for a
 * personalised card bitmap and uses a static resource if that returns null. Every other position
 * gets a static resource. The item count follows RewardsCardHelper._iVipRewardsCard.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Renvedor.AndroidApp;
using Renvedor.Mobile.AL.Helpers;
using Renvedor.Mobile.Models;

using Android.Net;

namespace Renvedor.Mobile.AL.Rewards
{

    public class RewardsCardImageAdapter : BaseAdapter 
    {
        Context _cContext;

        string _sType;
        string _sVkrNumber;
        string _sFirstName;
        string _sLastName;
        DateTime _dtExpires;
        DateTime _dtAccountLastUpdated;

        LayoutInflater _liInflater;
        /// <summary>
        /// Overwritten on every GetView call, so it only refers to the image of the most recently
        /// bound view.
        /// </summary>
        ImageView _ivImageView;     

        public RewardsCardImageAdapter(Context cContext, string sType, string sVkrNumber, string sFirstName, string sLastName, DateTime dtExpires, DateTime dtAccountLastUpdated)
        {
            _cContext = cContext;

            // ToUpper throws if sType or sVkrNumber is null.
            _sType = sType.ToUpper();
            _sVkrNumber = sVkrNumber.ToUpper();
            _sFirstName = sFirstName;
            _sLastName = sLastName;
            _dtExpires = dtExpires;
            _dtAccountLastUpdated = dtAccountLastUpdated;

            _liInflater = (LayoutInflater)cContext.GetSystemService(Context.LayoutInflaterService);                     
        }

        public override View GetView(int iPosition, View vConvertView, ViewGroup vgParent)
        {
            View vMyView = vConvertView;
            if (vMyView == null)
            {
                vMyView = _liInflater.Inflate(Resource.Layout.VkrCard, vgParent, false);
            }
            // Looked up on every call because a recycled view may come from any position.
            _ivImageView = vMyView.FindViewById<ImageView>(Resource.Id.myimage);

            if (_ivImageView != null)
            {
                if (iPosition == 0)
                {
                    RewardsCardHelper oRewardsCardHelper = new RewardsCardHelper(_cContext, _sType, _sFirstName, _sLastName, _sVkrNumber, _dtAccountLastUpdated);
                    RewardsCardBitmap oRewardsCardBitmap = oRewardsCardHelper.GetRewardsCard(_sVkrNumber, _sType);
                    // A null bitmap falls through to the static resource for the same type and
                    // position.
                    if (oRewardsCardBitmap != null)
                    {
                        _ivImageView.SetImageBitmap(oRewardsCardBitmap.RewardsBitmap);
                    }
                    else
                    {
                        _ivImageView.SetImageResource(RewardsCardHelper.GetImageResource(_sType,iPosition));
                    }
                }
                else
                {
                    //we do not need to use the helper class on this call, 
                    //it is just two links
                    _ivImageView.SetImageResource(RewardsCardHelper.GetImageResource(_sType, iPosition));
                }

            }
            return vMyView;
        }


        /// <summary>
        /// Ratio of the shorter side to its requested size, truncated to int. For a 4000x3000
        /// source and a 1000x1000 request, the width is larger, so 3000/1000 gives 3. A ratio of
        /// 2.5 gives 2, and a source within bounds gives 1.
        /// </summary>
        public static int CalculateInSampleSize(BitmapFactory.Options oOptions, int iReqWidth, int iReqHeight)
        {
            float fHeight = oOptions.OutHeight;
            float fWidth = oOptions.OutWidth;
            double dbInSampleSize = 1;

            if (fHeight > iReqHeight || fWidth > iReqWidth)
            {
                dbInSampleSize = fWidth > fHeight
                    ? fHeight / iReqHeight
                    : fWidth / iReqWidth;
            }
            return (int)dbInSampleSize;
        }

        public override long GetItemId(int iPosition)
        {
            return iPosition;
        }

        public override int Count
        {
            get
            {
                // One item per entry in the helper's static array.
                return RewardsCardHelper._iVipRewardsCard.Length;
            }
        }

        
        #region IAdapter implementation

        public override Java.Lang.Object GetItem(int iPosition)
        {
            // Always null, so callers must work from the position.
            return null;
        }

        #endregion
    }
}
