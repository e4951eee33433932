/*
 * Holds a rendered rewards-card bitmap with its membership level and creation time.
 */
using System;
using Android.Graphics;

namespace Renvedor.Mobile.AL.Rewards
{
    public class RewardsCardBitmap
    {
        public Bitmap RewardsBitmap { get; set; }
        public string MembershipLevel { get; set; }
        public DateTime CreatedDate { get; set; }
    }
  
}
