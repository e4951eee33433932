using Android.Widget;
using Android.Views.Animations;
using Android.OS;
using Android.Views;

namespace Renvedor.Mobile.AL.Helpers
{
	public class AlphaHelper
	{
		public static void SetAlpha(float fAlpha, View oObject)
		{
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
			{
				oObject.Alpha = fAlpha;
			}
			else
			{
				AlphaAnimation alpha = new AlphaAnimation(1F, fAlpha);
				alpha.Duration = 0; // Make animation instant
				alpha.FillAfter = true; // Tell it to persist after the animation ends
				oObject.StartAnimation(alpha);
			}
		}

		public static void SetAlpha(float fAlpha, RelativeLayout oObject)
		{
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
			{
				oObject.Alpha = fAlpha;
			}
			else
			{
				AlphaAnimation alpha = new AlphaAnimation(1F, fAlpha);
				alpha.Duration = 0; // Make animation instant
				alpha.FillAfter = true; // Tell it to persist after the animation ends
				oObject.StartAnimation(alpha);
			}
		}
	}
}
