using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Xml.Serialization;
using Renvedor.Mobile.Helpers;

namespace Renvedor.WebReferences
{
	/// <summary>
	/// Base of the web reference proxies: calls an operation of an ASMX service with the HTTP POST protocol
	/// (form fields in, XmlSerializer XML out).
	/// </summary>
	public abstract class WebServiceProxy : Component
	{
		#region Fields

		private string _sNamespace;

		#endregion

		#region Constructors

		protected WebServiceProxy(string sService, string sNamespace)
		{
			_sNamespace = sNamespace;
			this.Url = AppSettings.ServicesBaseUrl + sService;
			this.Timeout = 100000;
		}

		#endregion

		#region Properties

		public string Url { get; set; }

		public int Timeout { get; set; }

		#endregion

		#region Protected Methods

		/// <summary>
		/// Posts the arguments (name, value, name, value, ...) to Url/sMethod and deserializes the result; T object = no result.
		/// </summary>
		protected T Invoke<T>(string sMethod, params object[] oArguments)
		{
			List<KeyValuePair<string, string>> lFields = new List<KeyValuePair<string, string>>();
			for (int i = 0; i < oArguments.Length; i += 2)
			{
				foreach (object oValue in (oArguments[i + 1] as string[]) ?? new[] { oArguments[i + 1] })
				{
					lFields.Add(new KeyValuePair<string, string>((string)oArguments[i], Convert.ToString(oValue, CultureInfo.InvariantCulture)));
				}
			}

			using (HttpClient hcClient = new HttpClient { Timeout = TimeSpan.FromMilliseconds(this.Timeout) })
			using (HttpResponseMessage hrmResponse = hcClient.Send(new HttpRequestMessage(HttpMethod.Post, this.Url + "/" + sMethod) { Content = new FormUrlEncodedContent(lFields) }))
			{
				hrmResponse.EnsureSuccessStatusCode();
				if (typeof(T) == typeof(object))
				{
					return default(T);
				}
				using (Stream sResponse = hrmResponse.Content.ReadAsStream())
				{
					return (T)new XmlSerializer(typeof(T), _sNamespace).Deserialize(sResponse);
				}
			}
		}

		#endregion
	}
}
