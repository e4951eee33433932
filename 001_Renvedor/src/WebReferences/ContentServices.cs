/*
 * Each method forwards to the base Invoke with the operation name, then alternating parameter
 * names and values, and returns the result typed as requested.
 */
namespace Renvedor.ContentServices
{
	/// <summary>
	/// Proxy of the content web service (ContentServices.asmx).
	/// </summary>
	public partial class ContentServices : Renvedor.WebReferences.WebServiceProxy
	{
		public ContentServices() : base("ContentServices.asmx", "http://api.campservice.example/")
		{
		}

		public long GetCurrentRevision(string sApiKey, string sMobileID)
		{
			return Invoke<long>("GetCurrentRevision", "sApiKey", sApiKey, "sMobileID", sMobileID);
		}

		public byte[] GetContent(string sApiKey, string sMobileID, string sFormat)
		{
			return Invoke<byte[]>("GetContent", "sApiKey", sApiKey, "sMobileID", sMobileID, "sFormat", sFormat);
		}

		/// <summary>
		/// Sends lRevision alongside the key, mobile id and format that GetContent takes.
		/// </summary>
		public byte[] GetCampgroundContentUpdatesByRevision(string sApiKey, string sMobileID, long lRevision, string sFormat)
		{
			return Invoke<byte[]>("GetCampgroundContentUpdatesByRevision", "sApiKey", sApiKey, "sMobileID", sMobileID, "lRevision", lRevision, "sFormat", sFormat);
		}
	}
}
