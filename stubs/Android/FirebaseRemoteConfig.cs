// Stand-in for Firebase Remote Config (Xamarin.Firebase.Config): the parameters are fetched from the server stand-in, which plays
// Google's fetch endpoint on this machine, and serve the app once activated.
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
	public class FirebaseRemoteConfig : Java.Lang.Object
	{
		const string FetchUrl = "http://127.0.0.1:5080/v1/projects/{0}/namespaces/firebase:fetch";
		static readonly HttpClient _hcClient = new HttpClient();
		Dictionary<string, string> _dFetched, _dActive = new Dictionary<string, string>();

		public static FirebaseRemoteConfig Instance { get; } = new FirebaseRemoteConfig();

		public async Task FetchAsync()
		{
			HttpResponseMessage response = await _hcClient.PostAsync(string.Format(FetchUrl, Android.App.Application.Context.PackageName), null);
			response.EnsureSuccessStatusCode();
			_dFetched = (await response.Content.ReadFromJsonAsync<FetchResponse>()).entries;
		}

		public bool ActivateFetched()
		{
			if (_dFetched == null) return false;
			_dActive = _dFetched;
			_dFetched = null;
			return true;
		}

		public string GetString(string key) => _dActive.TryGetValue(key, out string value) ? value : "";

		class FetchResponse { public Dictionary<string, string> entries { get; set; } }
	}
}
