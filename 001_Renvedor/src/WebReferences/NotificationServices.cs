/*
 * Forwards device registration and removal to the base Invoke as alternating parameter names and
 * values; the object result is discarded.
 */
namespace Renvedor.NotificationServices
{
	/// <summary>
	/// Proxy of the push notification web service (NotificationServices.asmx).
	/// </summary>
	public partial class NotificationServices : Renvedor.WebReferences.WebServiceProxy
	{
		public NotificationServices() : base("NotificationServices.asmx", "http://api.campground-service.example/")
		{
		}

		public void RegisterDevice(string sApiKey, string sMobileID, string sRegistrationID, string sDeviceType)
		{
			// Register and unregister send the same four parameters; only the operation name
			// differs.
			Invoke<object>("RegisterDevice", "sApiKey", sApiKey, "sMobileID", sMobileID, "sRegistrationID", sRegistrationID, "sDeviceType", sDeviceType);
		}

		public void UnRegisterDevice(string sApiKey, string sMobileID, string sRegistrationID, string sDeviceType)
		{
			Invoke<object>("UnRegisterDevice", "sApiKey", sApiKey, "sMobileID", sMobileID, "sRegistrationID", sRegistrationID, "sDeviceType", sDeviceType);
		}
	}
}
