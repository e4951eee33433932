namespace Renvedor.Mobile.AL.Menu
{
	/// <summary>
	/// An item (or section header) of the fly-out menu
	/// </summary>
	public class MenuItem
	{
		#region Properties

		public string Title { get; private set; }
		public bool IsHeader { get; private set; }
		public int Icon { get; private set; }

		#endregion

		#region Constructors

		public MenuItem(string sTitle, bool bIsHeader, int iIcon)
		{
			Title = sTitle;
			IsHeader = bIsHeader;
			Icon = iIcon;
		}

		#endregion
	}
}
