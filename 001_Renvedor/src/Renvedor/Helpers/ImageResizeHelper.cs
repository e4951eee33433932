using Android.Graphics;
using Android.Media;
using Android.Util;

namespace Renvedor.Mobile.AL.Helpers
{
	public class ImageResizeHelper
	{

		/// <summary>
		/// Calculates the size of the in sample.
		/// </summary>
		/// <returns>The in sample size.</returns>
		/// <param name="oOptions">Options.</param>
		/// <param name="iReqWidth">Req width.</param>
		/// <param name="iReqHeight">Req height.</param>
		public static int CalculateInSampleSize(BitmapFactory.Options oOptions, int iReqWidth, int iReqHeight)
		{
			float fHeight = (float)oOptions.OutHeight;
			float fWidth = (float)oOptions.OutWidth;
			double dInSampleSize = 1;

			if (fHeight > iReqHeight || fWidth > iReqWidth)
			{
				dInSampleSize = fWidth > fHeight ? fHeight / iReqHeight : fWidth / iReqWidth;
			}
			return (int)dInSampleSize;
		}
	}
}
