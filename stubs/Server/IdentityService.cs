// Stand-in for the identity provider (OpenID Connect /connect/token password grant, /connect/userinfo) with e-mail verification and MFA.
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Renvedor.Server
{
    static class IdentityService
    {
        public static void Map(WebApplication app, ServerData d)
        {
            app.MapPost("/identity/connect/token", async (HttpContext c) =>
            {
                IFormCollection f = await c.Request.ReadFormAsync();
                var (sClient, sSecret) = ClientCredentials(c);
                if (!d.Members.Elements("client").Any(x => (string)x.Attribute("id") == sClient && (string)x.Attribute("secret") == sSecret))
                {
                    return Results.Json(new { error = "invalid_client" }, statusCode: 401);
                }
                if (f["grant_type"] != "password") return Error("unsupported_grant_type", "Only the password grant is supported.");
                XElement xeUser = d.Members.Elements("user").FirstOrDefault(u => string.Equals((string)u.Attribute("email"), f["username"], StringComparison.OrdinalIgnoreCase));
                string sPassword = f["password"];
                string sMfa = (string)xeUser?.Attribute("mfacode");
                Match mCode = Regex.Match(sPassword ?? "", @"^(\d{4})\|(.*)$");
                if (!string.IsNullOrEmpty(sMfa) && mCode.Success) sPassword = mCode.Groups[2].Value;
                if (xeUser == null || (string)xeUser.Attribute("password") != sPassword) return Error("invalid_grant", "Sorry, the email address or password you entered is incorrect.");
                if ((string)xeUser.Attribute("verified") != "true") return Error("invalid_grant", "Sorry, you must verify your email address before you log in.");
                if (!string.IsNullOrEmpty(sMfa))
                {
                    if (!mCode.Success) return Error("invalid_grant", "Sorry, your account has Multi-factor Authentication enabled, please provide a login code.");
                    if (mCode.Groups[1].Value != sMfa) return Error("invalid_grant", "Sorry, the login code is not valid.");
                }
                // The token is a random GUID held in memory with no expiry, so it stays valid past
                // the expires_in of 3600 seconds that the response reports. A real token
                // endpoint's access token lapses after that lifetime.
                string sToken = Guid.NewGuid().ToString("N");
                lock (d.Gate) d.AccessTokens[sToken] = (string)xeUser.Attribute("id");
                return Results.Json(new { access_token = sToken, token_type = "Bearer", expires_in = 3600 });
            });

            app.MapGet("/identity/connect/userinfo", (HttpContext c) =>
            {
                XElement xeUser = d.User(UserOf(d, c));
                return xeUser == null ? Results.Json(new { error = "invalid_token" }, statusCode: 401)
                    : Results.Json(new { sub = (string)xeUser.Attribute("id") });
            });
        }

        static IResult Error(string sError, string sDescription) => Results.Json(new { error = sError, error_description = sDescription }, statusCode: 400);

        /// <summary>The client id and secret of the Basic authorization header (IdentityModel's default style).</summary>
        static (string, string) ClientCredentials(HttpContext c)
        {
            string sHeader = c.Request.Headers.Authorization.ToString();
            string[] parts = (sHeader.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase) ? Encoding.UTF8.GetString(Convert.FromBase64String(sHeader.Substring(6).Trim())) : "").Split(':', 2);
            return (Uri.UnescapeDataString(parts[0]), parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : "");
        }

        /// <summary>The user id behind a bearer token, or null.</summary>
        public static string UserOf(ServerData d, HttpContext c)
        {
            string sHeader = c.Request.Headers.Authorization.ToString();
            string sToken = sHeader.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? sHeader.Substring(7).Trim() : null;
            lock (d.Gate) return sToken != null && d.AccessTokens.TryGetValue(sToken, out string sUser) ? sUser : null;
        }
    }
}
