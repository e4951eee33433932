// Stand-in for the Wufoo form API (/api/v3/forms/{form}/entries.xml): stores posted feedback entries and lists them.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Renvedor.Server
{
    static class FeedbackService
    {
        static readonly string[] Required = { "Field2", "Field3" };

        public static void Map(WebApplication app, ServerData d)
        {
            app.MapPost("/api/v3/forms/{form}/entries.xml", async (HttpContext c, string form) =>
            {
                if (!c.Request.Headers.Authorization.ToString().StartsWith("Basic ")) return Results.StatusCode(401);
                IFormCollection f = await c.Request.ReadFormAsync();
                var missing = Required.Where(n => string.IsNullOrWhiteSpace(f[n])).ToList();
                if (missing.Count > 0)
                {
                    return ServerData.Xml(new XElement("PostResponse", new XElement("Success", 0), new XElement("ErrorText", "Errors have been highlighted below."),
                        new XElement("FieldErrors", missing.Select(n => new XElement("FieldError", new XElement("ID", n), new XElement("ErrorText", "This field is required."))))));
                }
                int iEntry;
                lock (d.Gate)
                {
                    if (!d.FeedbackEntries.TryGetValue(form, out var entries)) d.FeedbackEntries[form] = entries = new List<Dictionary<string, string>>();
                    entries.Add(f.ToDictionary(kv => kv.Key, kv => kv.Value.ToString()));
                    iEntry = entries.Count;
                }
                return ServerData.Xml(new XElement("PostResponse", new XElement("Status", 200), new XElement("Success", 1), new XElement("EntryId", iEntry), new XElement("ErrorText")));
            });

            app.MapGet("/api/v3/forms/{form}/entries.xml", (string form) =>
            {
                lock (d.Gate)
                {
                    d.FeedbackEntries.TryGetValue(form, out var entries);
                    return ServerData.Xml(new XElement("Entries", (entries ?? new List<Dictionary<string, string>>()).Select((e, i) =>
                        new XElement("Entry", new XElement("EntryId", i + 1), e.Select(kv => new XElement(kv.Key, kv.Value))))));
                }
            });
        }
    }
}
