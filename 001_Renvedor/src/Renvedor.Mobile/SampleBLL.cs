/*
 * GetEcho repeats its input three times joined by ", ", so "hi" gives "hi, hi, hi".
 */
namespace Renvedor.Mobile
{
	class SampleBLL
	{
		public string GetEcho (string sIn)
		{
			return sIn + ", " + sIn + ", " + sIn;
		}
	}
}
