/*
 * Serializable pair of a state or province name and its code.
 */
namespace Renvedor.Mobile.Models
{
	[System.Serializable()]
	public class StateProvinceListItem
	{
		public string StateProvince { get; set; }
		
		public string StateProvinceCode { get; set; }
	}
}
