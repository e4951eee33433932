/*
 * Serializable pair of a Text string and a Value string.
 */
namespace Renvedor.Mobile.Models
{
	[System.Serializable()]
	public class CreditCardYearItem
	{
		public string Text { get; set; }
		
		public string Value { get; set; }
	}
}
