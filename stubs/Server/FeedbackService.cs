// Stand-in for the Wufoo form API (/api/v3/forms/{form}/entries.xml): checks and stores posted feedback entries.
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
                // Any Basic credentials pass, where Wufoo answers 401 to an API key it does not
                // know.
                if (!c.Request.Headers.Authorization.ToString().StartsWith("Basic ")) return Results.StatusCode(401);
                IFormCollection f = await c.Request.ReadFormAsync();
                bool bComplete = Required.All(n => !string.IsNullOrWhiteSpace(f[n]));
                if (bComplete)
                {
                    lock (d.Gate) d.FeedbackEntries.Add((form, f.ToDictionary(kv => kv.Key, kv => kv.Value.ToString())));
                }
                return ServerData.Xml(new XElement("PostResponse", new XElement("Success", bComplete ? 1 : 0)));
            });
        }
    }
}
