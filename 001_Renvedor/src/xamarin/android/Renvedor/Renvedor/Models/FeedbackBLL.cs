/*
 * Submits a feedback entry to a remote form service and reports whether the service accepted it.
 * Both send methods build the same form fields from their arguments, adding the name and vkr
 * fields only when they are non-empty. Each POSTs the fields to the entries.xml endpoint of the
 * form named by Form, under the base URL formatted with SubDomain, authenticating with Key as the
 * Basic user name. SendMessageAsync uses the HttpClient held in LocalHttpClient; SendMessage uses
 * WebRequest and blocks. Each returns Success only when the XML reply has a PostResponse/Success
 * value of "1", and any exception is written to the console and yields Error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Renvedor.Mobile.Helpers;

namespace Renvedor.Mobile.Models
{
    public class FeedbackBLL
    {
        /// <summary>
        /// Outcome of a send: Success only when the service's XML reply confirms the entry, Error
        /// for every other path, including exceptions.
        /// </summary>
        public enum FeedbackStatus
        {
            Success,
            Error
        }

        public string SubDomain { get; set; }
        public string Key { get; set; }
        public string Form { get; set; }
        /// <summary>
        /// Client used by SendMessageAsync; only the four-argument constructor sets it, and each
        /// async send overwrites its default Authorization header.
        /// </summary>
        public HttpClient LocalHttpClient { get; set; }

        public FeedbackBLL(string subdomain, string key, string form)
        {
            this.SubDomain = subdomain;
            this.Key = key;
            this.Form = form;
        }

        public FeedbackBLL(string subdomain, string key, string form, HttpClient localHttpClient)
        {
            this.SubDomain = subdomain;
            this.Key = key;
            this.Form = form;
            this.LocalHttpClient = localHttpClient;
        }

        /// <summary>
        /// Returns Error unless the HTTP status is a success and the reply XML confirms the entry;
        /// exceptions are caught and logged rather than thrown to the caller.
        /// </summary>
        public async Task<FeedbackStatus> SendMessageAsync(string name, string email, string message, string device, string osversion, string build, long revision, string vkr)
        {
            // Starts as Error so every early exit or caught exception falls through to an Error
            // result.
            FeedbackStatus status = FeedbackStatus.Error;
            try
            {
                // FormUrlEncodedContent encodes these pairs later, so values are added raw here;
                // the sync method has to encode them by hand.
                var formatOptions = new List<KeyValuePair<string, string>>();
                formatOptions.Add(new KeyValuePair<string, string>("Field2", email));
                formatOptions.Add(new KeyValuePair<string, string>("Field3", message));
                formatOptions.Add(new KeyValuePair<string, string>("Field5", device));
                formatOptions.Add(new KeyValuePair<string, string>("Field8", osversion));
                formatOptions.Add(new KeyValuePair<string, string>("Field6", build));
                // The long revision is sent in its decimal text form, e.g. 1234 becomes "1234".
                formatOptions.Add(new KeyValuePair<string, string>("Field10", revision.ToString()));
                // Optional fields are left out entirely rather than sent empty, so an empty name
                // posts no Field20 pair.
                if (!string.IsNullOrEmpty(name))
                {
                    formatOptions.Add(new KeyValuePair<string, string>("Field20", name));
                }
                if (!string.IsNullOrEmpty(vkr))
                {
                    formatOptions.Add(new KeyValuePair<string, string>("Field22", vkr));
                }

                Uri baseAddress = new Uri(string.Format(AppSettings.FeedbackBaseUrl, SubDomain));

                // A path starting with "/" replaces any path in baseAddress, so only the scheme,
                // host and port of the formatted base URL are kept.
                var request = new HttpRequestMessage(HttpMethod.Post, new Uri(baseAddress, string.Format("/api/v3/forms/{0}/entries.xml", Form)));
                UTF8Encoding encoding = new UTF8Encoding();
                // Builds the Basic credential from Key as user name and a fixed password, joined
                // by a colon and Base64-encoded on the next lines.
                byte[] bytes = encoding.GetBytes(string.Format("{0}:awesome", Key));

                LocalHttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(bytes));
                request.Content = new FormUrlEncodedContent(formatOptions);

                HttpResponseMessage response = await LocalHttpClient.SendAsync(request);
                
                if (response.IsSuccessStatusCode)
                {
                    // Only a success status gets here; any other status sets Error without reading
                    // the body.
                    string responseText = await response.Content.ReadAsStringAsync();

                    // Parsing failures, such as a body that is not XML or lacks PostResponse or
                    // Success, are caught here and leave the status at Error.
                    try
                    {
                        using (StringReader sr = new StringReader(responseText))
                        {
                            XDocument doc = XDocument.Load(sr);
                            if (doc != null)
                            {
                                // Only the exact text "1" counts as accepted; "true" or " 1" would
                                // give Error.
                                if ((doc.Element("PostResponse").Element("Success").Value) == "1")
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
                    catch (Exception exNested)
                    {
                        Console.WriteLine("Error: {0}, StackTrace: {1}", exNested.Message, exNested.StackTrace);
                    }
                }
                else
                {
                    status = FeedbackStatus.Error;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("========= MyHandler caught : {0} {1}", ex.Message, ex.StackTrace.ToString());
            }
            return status;
        }

        /// <summary>
        /// Blocking counterpart of SendMessageAsync with the same fields and result rules; it does
        /// not need LocalHttpClient.
        /// </summary>
        public FeedbackStatus SendMessage(string name, string email, string message, string device, string osversion, string build, long revision, string vkr)
        {
            FeedbackStatus status = FeedbackStatus.Error;
            
            // Values are URL-encoded by hand because the body is assembled as a raw string, e.g. a
            // message "a&b" becomes "a%26b" so it cannot split into a new field.
            string formatOptions = string.Format("Field2={0}", WebUtility.UrlEncode(email));
            formatOptions += string.Format("&Field3={0}", WebUtility.UrlEncode(message));
            formatOptions += string.Format("&Field5={0}", WebUtility.UrlEncode(device));
            formatOptions += string.Format("&Field8={0}", WebUtility.UrlEncode(osversion));
            formatOptions += string.Format("&Field6={0}", WebUtility.UrlEncode(build));
            formatOptions += string.Format("&Field10={0}", revision);
            if (!string.IsNullOrEmpty(name))
            {
                formatOptions += string.Format("&Field20={0}", WebUtility.UrlEncode(name));
            }
            if (!string.IsNullOrEmpty(vkr))
            {
                formatOptions += string.Format("&Field22={0}", WebUtility.UrlEncode(vkr));
            }

            byte[] byteData = System.Text.Encoding.UTF8.GetBytes(formatOptions);
            // FeedbackBaseUrl takes SubDomain as {0}, and Form fills the {1} in the appended path.
            WebRequest req = WebRequest.Create(string.Format(AppSettings.FeedbackBaseUrl + "/api/v3/forms/{1}/entries.xml", SubDomain, Form));
            req.Method = "POST";
            req.PreAuthenticate = true;
            // PreAuthenticate with these credentials sends Key as user name and the same fixed
            // password as the async path.
            req.Credentials = new NetworkCredential(Key, "awesome");
            req.ContentType = "application/x-www-form-urlencoded";
            // ContentLength must match the UTF-8 byte count written below, not the string length,
            // because encoded text may hold multi-byte characters.
            req.ContentLength = byteData.Length;
            try
            {
                using (Stream postReqStream = req.GetRequestStream())
                {
                    postReqStream.Write(byteData, 0, byteData.Length);
                }
                // GetResponse throws WebException on an error status; the catch below turns that
                // into an Error result.
                using (WebResponse resp = req.GetResponse())
                {
                    using (StreamReader streamReader = new StreamReader(resp.GetResponseStream()))
                    {
                        using (StringReader sr = new StringReader(streamReader.ReadToEnd()))
                        {
                            XDocument doc = XDocument.Load(sr);
                            if (doc != null)
                            {
                                if ((doc.Element("PostResponse").Element("Success").Value) == "1")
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
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}, StackTrace: {1}", ex.Message, ex.StackTrace);
            }
            return status;
        }
    }
}
