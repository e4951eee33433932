/*
 * Posts a feedback form to a remote form service as URL-encoded fields and reports Success only
 * when the XML reply's Success element equals "1". It relies on the base class's URL and HTTP
 * client. HTTP failures, unreadable replies and thrown exceptions all end as Error, with details
 * written to the console.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Renvedor.MobileApplicationV3.Models.Rest;

namespace Renvedor.MobileApplicationV3.Models
{
	public class FeedbackBLL : BaseApiBLL
	{
		public enum FeedbackStatus
		{
			Success = 0,
			Error = 1
		};

		public string SubDomain { get; set; }
		public string Key { get; set; }
		public string Form { get; set; }

		public FeedbackBLL(DeviceProfile deviceProfile, IErrorLogger errorLogger, string baseUrl, string subdomain, string key, string form) 
			: base(deviceProfile, errorLogger, baseUrl)
		{
			SubDomain = subdomain;
			Key = key;
			Form = form;
		}

        /// <summary>
        /// Status starts as Error and changes only on a confirmed success, so any early exit or
        /// exception returns Error.
        /// </summary>
        public async Task<FeedbackStatus> SendMessageAsync(string name, string email, string message, string device, string osversion, string build, long revision, string vkr)
		{
			var status = FeedbackStatus.Error;

			try
			{
				// The URL is plain concatenation, so the base URL must end with a slash: e.g.
				// "forms/" plus "abc" gives "forms/abc/entries.xml".
				HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, _baseUrl + Form + "/entries.xml");
                // Keys are the form's field identifiers; name and the vkr value are added only
                // when non-empty.
                List<KeyValuePair<string, string>> data = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("Field2", email),
					new KeyValuePair<string, string>("Field3", message),
					new KeyValuePair<string, string>("Field5", device),
					new KeyValuePair<string, string>("Field8", osversion),
					new KeyValuePair<string, string>("Field6", build),
					new KeyValuePair<string, string>("Field10", revision.ToString()),
				};

                if (!string.IsNullOrEmpty(name))
                {
                    data.Add(new KeyValuePair<string, string>("Field20", name));
                }

                if (!string.IsNullOrEmpty(vkr))
                {
                    data.Add(new KeyValuePair<string, string>("Field22", vkr));
                }

				// Basic credentials are the key as user name paired with a fixed password, UTF-8
				// encoded and then Base64 encoded.
				byte[] byteArray = new UTF8Encoding().GetBytes(Key + ":awesome");

				// Set on the client's default headers, so it also applies to any later request
				// sent through the same client.
				_webClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
				request.Content = new FormUrlEncodedContent(data);
                // Headers.Add validates the value, so a build string that is not a valid product
                // token throws into the outer catch and returns Error.
                request.Headers.Add("User-Agent", "RenvedorApp/" + build);

                var responseMessage = await _webClient.SendAsync(request);

				if (responseMessage.IsSuccessStatusCode)
				{
					var resultMessage = await responseMessage.Content.ReadAsStringAsync();

					try
					{
						using (var reader = new StringReader(resultMessage))
						{
							XDocument document = XDocument.Load(reader);
							// A reply missing PostResponse or Success throws here, the inner catch
							// logs it, and the status stays Error.
							if (document != null)
							{
								//<PostResponse><Status>200</Status><Success>1</Success><EntryId>1</EntryId><InsertId>16</InsertId><ErrorText /></PostResponse>
								if (document.Element("PostResponse").Element("Success").Value == "1")
								{
									status = FeedbackStatus.Success;
								}
								else
								{
									status = FeedbackStatus.Error;
								}
							}
						}
					}
					catch (Exception ex)
					{
						System.Console.WriteLine("Error: " + ex.Message + ", StackTrace: " + ex.StackTrace);
					}
				}
				else
				{
					// Any non-success HTTP status is Error without reading the body.
					status = FeedbackStatus.Error;
				}
			}
			catch (Exception e)
			{
                System.Console.WriteLine("========= MyHandler caught : " + e.Message + " " + e.StackTrace);
            }

			return status;
		}
	}
}
