/*
 * Draws rewards card fronts and caches them at two levels. The card number and holder name are
 * drawn onto a drawable and saved as a JPEG named after the card number in the documents folder. A
 * screen-sized decode of that file is kept in a static dictionary keyed by card number and shared
 * by every instance. GenerateCardFrontIfNeededAndCache redraws only when the file is missing or
 * older than the account update time, and both paths then call MemoryCacheImage to load the file
 * into the dictionary. GetRewardsCard serves from the dictionary and regenerates when an entry is
 * missing or its membership level changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Renvedor.AndroidApp;
using Renvedor.Mobile.AL.Helpers;
using Renvedor.Mobile.AL.Factories;

namespace Renvedor.Mobile.AL.Rewards
{

          
    public class RewardsCardHelper 
    {
        /// <summary>
        /// Created lazily by MemoryCacheImage on its first load, so it is null until some card
        /// image has been cached.
        /// </summary>
        private static Dictionary<string,RewardsCardBitmap> RewardCards { get; set; }

        private string _sType;
        private string _sFirstName;
        private string _sLastName;
        private string _sVkrNumber;
        private DateTime _dtAccountLastUpdated;
        private Context _cContext;

        /// <summary>
        /// Index 0 is the card front and index 1 the logo. The GOLD and base arrays hold the same
        /// two drawables.
        /// </summary>
        public static int[] _iVipRewardsCard = new int[] { Resource.Drawable.front_card_vkr_vip, Resource.Drawable.front_card_vkr_vip_logo };
        public static int[] _iBaseRewardsCard = new int[] { Resource.Drawable.front_card_value_kard_rewards, Resource.Drawable.front_card_value_kard_rewards_logo };
        public static int[] _iGoldRewardsCard = new int[] { Resource.Drawable.front_card_value_kard_rewards, Resource.Drawable.front_card_value_kard_rewards_logo };

        /// <summary>
        /// Looks up the upper-cased membership number. A cached entry with the same level is
        /// returned as-is. If the level differs, the old bitmap is recycled and the entry removed
        /// before regeneration. Regeneration draws from this instance's fields, not from the
        /// arguments. The result is null when no entry exists afterwards.
        /// </summary>
        public RewardsCardBitmap GetRewardsCard(string sMembershipNumber, string sMembershipLevel)
        {
            RewardsCardBitmap oRewardsCardBitmap = null;
            sMembershipNumber = sMembershipNumber.ToUpper();

            // True means the image must be regenerated rather than served from the dictionary.
            bool bCacheImage = true;
            if (RewardCards != null)
            {
                if (RewardCards.ContainsKey(sMembershipNumber))
                {
                    oRewardsCardBitmap = RewardCards[sMembershipNumber];
                    if (oRewardsCardBitmap.MembershipLevel != sMembershipLevel)
                    {
                        bCacheImage = true;
                        // Recycling frees the bitmap's pixel memory now instead of waiting for
                        // collection.
                        oRewardsCardBitmap.RewardsBitmap.Recycle();
                        RewardCards.Remove(sMembershipNumber);
                        oRewardsCardBitmap = null;
                    }
                    else
                    {
                        bCacheImage = false;
                    }
                }
                else
                {
                    bCacheImage = true;
                }
            }
            else
            {
                bCacheImage = true;
            }

            if (bCacheImage == true)
            {
                RewardsCardHelper oRewardsCardHelper = new RewardsCardHelper(_cContext, _sType, _sFirstName, _sLastName, _sVkrNumber, _dtAccountLastUpdated);
                oRewardsCardHelper.GenerateCardFrontIfNeededAndCache(RewardsCardHelper.GetFrontImageResource(_sType));

                if (RewardCards != null)
                {
                    if (RewardCards.ContainsKey(sMembershipNumber))
                    {
                        oRewardsCardBitmap = RewardCards[sMembershipNumber];
                    }
                }
            }

            return oRewardsCardBitmap;
        }


        /// <summary>
        /// Matching is exact and case-sensitive. Any other type, including null, gets the base card
        /// front.
        /// </summary>
        public static int GetFrontImageResource(string sType)
        {
            int iResource = 0;
            if (sType == "VIP")
            {
                iResource = _iVipRewardsCard[0];
            }
            else if (sType == "GOLD")
            {
                iResource = _iGoldRewardsCard[0];
            }
            else
            {
                iResource = _iBaseRewardsCard[0];
            }
            return iResource;
            
        }

        /// <summary>
        /// Valid positions are 0 (front) and 1 (logo). Any other index throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static int GetImageResource(string sType, int iPosition)
        {
            int iResource = 0;
            if (sType == "VIP")
            {
                iResource = _iVipRewardsCard[iPosition];
            }
            else if (sType == "GOLD")
            {
                iResource = _iGoldRewardsCard[iPosition];
            }
            else
            {
                iResource = _iBaseRewardsCard[iPosition];
            }
            return iResource;
        }

        public RewardsCardHelper(Context cContext, string sType, string sFirstName, string sLastName, string sVkrNumber, DateTime dtAccountLastUpdated)
        {
            _sType = sType;
            _sFirstName = sFirstName;
            _sLastName = sLastName;
            _sVkrNumber = sVkrNumber;
            _dtAccountLastUpdated = dtAccountLastUpdated;
            _cContext = cContext;
           
        }

        /// <summary>
        /// Does nothing when the JPEG is missing. Otherwise any existing entry is recycled and
        /// removed first, so the Add below cannot hit a duplicate key for this card number.
        /// </summary>
        public void MemoryCacheImage()
        {
            Models.DeviceProfile oDeviceProfile = new DeviceProfileFactory().Construct();

            string sFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), _sVkrNumber + ".jpg");
            if (File.Exists(sFilePath) == true)
            {
                if (RewardCards != null)
                {
                    //this will be a new image
                    if (RewardCards.ContainsKey(_sVkrNumber) == true)
                    {
                        RewardCards[_sVkrNumber].RewardsBitmap.Recycle();
                        RewardCards[_sVkrNumber].RewardsBitmap = null;
                        RewardCards.Remove(_sVkrNumber);
                    }
                }

                BitmapFactory.Options oOptions = new BitmapFactory.Options();
                oOptions.InJustDecodeBounds = true;
                // With InJustDecodeBounds set, DecodeFile fills only the image size into the
                // options and returns null. The using block accepts that null.
                using (Bitmap bmBackground = BitmapFactory.DecodeFile(sFilePath, oOptions))
                {
                    // Picks a power-of-two sample size from those bounds and the screen size, so a
                    // large JPEG is decoded smaller to save memory.
                    oOptions.InSampleSize = ImageResizeHelper.CalculateInSampleSize(oOptions, oDeviceProfile.ScreenWidth, oDeviceProfile.ScreenHeight);
                    oOptions.InJustDecodeBounds = false;
                    oOptions.InPurgeable = true;
                    
                    Bitmap bmBitmap = BitmapFactory.DecodeFile(sFilePath, oOptions);

                    if (RewardCards == null)
                    {
                        RewardCards = new Dictionary<string, RewardsCardBitmap>();
                    }

                    RewardsCardBitmap oRewardsCardBitmap = new RewardsCardBitmap();
                    oRewardsCardBitmap.RewardsBitmap = bmBitmap;
                    oRewardsCardBitmap.MembershipLevel = _sType;
                    oRewardsCardBitmap.CreatedDate = DateTime.Now;

                    RewardCards.Add(_sVkrNumber, oRewardsCardBitmap);
                }
            }
        }

        /// <summary>
        /// Skips the redraw when the file's write time minus 10 seconds is after the account update
        /// time. For example, a file written at 12:00:30 against an update at 12:00:00 gives
        /// 12:00:20, which is later, so the file is reused. Either way the image ends up in the
        /// dictionary through MemoryCacheImage.
        /// </summary>
        public void GenerateCardFrontIfNeededAndCache(int iDrawableID)
        {
            //check if the file already exists
            string sFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),_sVkrNumber + ".jpg");

            bool bGenerateImage = true;
            if (File.Exists(sFilePath) == true)
            {
                FileInfo fiFileInfo = new FileInfo(sFilePath);
                if (fiFileInfo != null)
                {
                    DateTime dtTemp = fiFileInfo.LastWriteTime;
                    dtTemp = dtTemp.AddSeconds(-10);

                    int iCompare = dtTemp.CompareTo(_dtAccountLastUpdated);
                    if (iCompare > 0)
                    {
                        bGenerateImage = false;
                        MemoryCacheImage();
                    }
                }
            }
            
            if (bGenerateImage == true)
            {
                // Any exception while drawing or saving is swallowed. The dictionary is then left
                // without a new entry, and GetRewardsCard returns whatever it finds there.
                try
                {
                    string sCacheString = _sFirstName + " " + _sLastName;
                    int iCNumberMaxLength = 29;
                    int iNameMaxLength = 28;

                    // Resource bitmaps are immutable, so an ARGB_8888 mutable copy is made to draw
                    // on.
                    using (Bitmap bmBitmap = BitmapFactory.DecodeResource(_cContext.Resources, iDrawableID))
                    using (Bitmap bmMutableBitmap = bmBitmap.Copy(Bitmap.Config.Argb8888, true)) // make bitmap mutable.
                    {
                        //font to use for text
                        var fDensity = _cContext.Resources.DisplayMetrics.Density;

                        //write to bitmap
                        Canvas cBitmapCanvas = new Canvas(bmMutableBitmap);
                        cBitmapCanvas.Save();

                        
                        Paint pDrawPaintCardNumber = new Paint(PaintFlags.AntiAlias);
                        pDrawPaintCardNumber.SetStyle(Paint.Style.Fill);
                        pDrawPaintCardNumber.Color = Color.Black;
                        // Text sizes scale with screen density. At a density of 2.0 the card
                        // number is drawn 120 px high.
                        pDrawPaintCardNumber.TextSize = 60 * fDensity;
                        
                        string sTemp = " ";

                        
                        // Left-pads the number to 29 characters. A 16-character number gets 13
                        // spaces, and a number of 29 or more characters keeps the single-space
                        // default.
                        if (iCNumberMaxLength > _sVkrNumber.Length)
                        {
                            sTemp = new String(' ', iCNumberMaxLength - _sVkrNumber.Length);
                        }
                        
                        Rect temp = new Rect();
                        string sText = sTemp + _sVkrNumber;
                        pDrawPaintCardNumber.GetTextBounds(sText, 0, sText.Length, temp);

                        // The x position centres the padded string horizontally. The y position is
                        // 20% of the bitmap height plus text height, so a 600 px card with 100 px
                        // text gives 140.
                        int iWidth = (bmMutableBitmap.Width - temp.Width()) / 2;
                        int iHeight = (int)((bmMutableBitmap.Height + temp.Height()) * 0.20);

                        //the x and y
                        cBitmapCanvas.DrawText(sText, iWidth, iHeight, pDrawPaintCardNumber);


                        
                        int iNameBuffer = 3;
                        Paint pDrawPaintName = new Paint(PaintFlags.AntiAlias);
                        pDrawPaintName.SetStyle(Paint.Style.Fill);
                        pDrawPaintName.Color = Color.Black;
                        pDrawPaintName.TextSize = 40 * fDensity;

                        
                        // Names longer than 25 characters are cut to 25 plus "...". A 30-character
                        // name becomes 28 characters long.
                        if (sCacheString.Length > (iNameMaxLength - iNameBuffer))
                        {
                            sCacheString = sCacheString.Substring(0, iNameMaxLength - iNameBuffer) + "...";
                        }
                        
                        Rect textBounds2 = new Rect();
                        string sText2 = "  " + sCacheString;
                        pDrawPaintCardNumber.GetTextBounds(sText2, 0, sText2.Length, textBounds2);
                        // The name is drawn from the left edge after a two-space lead, at the same
                        // 20% height formula as the number.
                        iWidth = 0;
                        iHeight = (int)((bmMutableBitmap.Height + textBounds2.Height()) * 0.20);

                        //the x and y
                        cBitmapCanvas.DrawText(sText2, iWidth, iHeight, pDrawPaintName);
                        
                        if (File.Exists(sFilePath) == true)
                        {
                            // Removes the old image so File.Create starts from an empty file.
                            File.Delete(sFilePath);
                        }
                        
                        using (var stream = File.Create(sFilePath))
                        {                      
                            // Saves as JPEG at quality 80, the file that MemoryCacheImage decodes
                            // next.
                            bmMutableBitmap.Compress(Bitmap.CompressFormat.Jpeg, 80, stream);
                            
                            stream.Flush();
                        } 

                        bmMutableBitmap.Recycle();

                        // Loads the image just written from disk into the dictionary, replacing
                        // any older entry for this card number.
                        MemoryCacheImage();                   
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
