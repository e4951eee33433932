#pragma warning disable 1591

namespace Renvedor.MobileApplicationV3.Droid {
	
	
	/// <summary>
	/// Class containing all references to resources in assembly resource stream.
	/// </summary>
	public partial class Resource {
		public partial class Style
		{
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Style()
			{
			}
		}
	}
}
#pragma warning restore 1591
