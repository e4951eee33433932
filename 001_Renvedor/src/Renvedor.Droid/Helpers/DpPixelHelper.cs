/*
 * Converts between pixels and dp by scaling with the horizontal physical DPI over the default
 * density, truncating results to int.
 */
using System;
using Android.Content;
using Android.Util;

namespace Renvedor.Mobile.AL.Helpers
{
	public class DpPixelHelper
	{

		public static int ConvertPixelsToDP(Context cContext, float fPixelValue)
		{
			// Example: an Xdpi of 320 gives a factor of 2, so 100 px becomes 50.
			int iDp = (int) ((fPixelValue) / (cContext.Resources.DisplayMetrics.Xdpi / Convert.ToDouble(DisplayMetricsDensity.Default)));
			return iDp;
		}

		public static int ConvertDPToPixels(Context cContext, int fDp)
		{
			int iDp = (int) ((fDp) * (cContext.Resources.DisplayMetrics.Xdpi / Convert.ToDouble(DisplayMetricsDensity.Default)));
			return iDp;
		}
	}
}
