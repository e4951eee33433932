// Stand-in for Firebase Remote Config's fetch (/v1/projects/{project}/namespaces/firebase:fetch): the app's parameters from data/remoteconfig.xml.
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Renvedor.Server
{
    static class RemoteConfigService
    {
        public static void Map(WebApplication app, ServerData d)
        {
            // Ignores project and request body; every fetch answers state UPDATE.
            app.MapPost("/v1/projects/{project}/namespaces/firebase:fetch", () => Results.Json(new
            {
                entries = d.RemoteConfig.Elements("parameter").ToDictionary(p => (string)p.Attribute("key"), p => p.Value), state = "UPDATE"
            }));
        }
    }
}
