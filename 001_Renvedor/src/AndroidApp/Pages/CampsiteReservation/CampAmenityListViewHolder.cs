/*
 * Java-backed holders for an amenity row's name label and checkbox, and for a row position.
 */
using System;

using Android.Widget;

namespace Renvedor.Mobile.AL.Campground
{
  public class CampAmenityListViewHolder : Java.Lang.Object
  {
      public TextView tvName { get; set; }
      public CheckBox chkCheck { get; set; }
  }

  public class CampAmenityPostion : Java.Lang.Object
  {
      public int Position { get; set; }
  }
}
