/*
 * Static string and time helpers for HTML output, URL-style aliases, file names and regex
 * replacement. Each method works on its input alone, and none keeps state between calls.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
namespace Renvedor.Mobile.Helpers
{
    public class Utilities
    {
        public static string CleanLineFeeds(string sValue)
        {
            // Only "\n" is replaced, so in "\r\n" the "\r" stays in front of the break tag.
            return sValue.Replace("\n", "<br />");
        }

        public static string BuildAlias(string sValue)
        {
            // Entity strings are removed before the punctuation pass. Otherwise removing "&" and
            // ";" would leave "amp", "quot" or "apos" in the alias.
            sValue = Regex.Replace(sValue, "(&amp;)|(&quot;)|(&apos;)", "");
            sValue = Regex.Replace(sValue, @"[!@#$%^&*()'"";:_,\.]", "");
            // Newlines are dropped before the whitespace pass, so they vanish instead of becoming
            // dashes. For example, "Pine & Oak Camp/RV" becomes "pine-oak-camp-rv".
            sValue = Regex.Replace(sValue, @"(\n+)", "");
            sValue = Regex.Replace(sValue, @"(\s+)", "-");
            // replaces a forward slash with a dash
            sValue = Regex.Replace(sValue, @"(/)", "-");   
            return sValue.ToLower();
        }

        public static string GetCharsOnlyString(string s)
        {
            int length = s.Length;
            char space = ' ';

            StringBuilder builder = new StringBuilder(length);

            for (int i = 0; i < length; i++)
            {
                if (Char.IsLetterOrDigit(s[i]) || space.Equals(s[i]))
                {
                    builder.Append(s[i]);
                }
            }
            // The replacement runs once without overlap, so two spaces become one, but three
            // spaces still leave two.
            return builder.ToString().Replace("  ", " ");
        }

        public static string TrimPathToFileOnly(string sFilePath)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(sFilePath))
                {
                    // Only '/' is treated as a separator. For example, "images/photo.jpg" gives
                    // "photo.jpg", and a path with no slash comes back unchanged.
                    int index = sFilePath.LastIndexOf('/');
                    if (index != -1) 
                    {
                        // Replace removes every occurrence of the prefix text, not only the
                        // leading one.
                        return sFilePath.Replace(sFilePath.Substring(0, index + 1), string.Empty);
                    }
                    else
                    {
                        return sFilePath;
                    }
                }
                else
                {
                    return sFilePath;
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        public static string RegexFormatter(string sData, string sPattern, string sReplace, bool bIgnoreCase)
        {
            // The regex is constructed again on every call, so RegexOptions.Compiled pays its
            // compile cost each time.
            RegexOptions ro = RegexOptions.Compiled;

            if (bIgnoreCase)
            {
                ro |= RegexOptions.IgnoreCase;
            }

            Regex r = new Regex(sPattern, ro);
            return r.Replace(sData, sReplace);
        }
        
        public static string CleanDocuments(string sValue, string sAlias)
        {
            return sValue;
        }

        public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
        {
            // Unix timestamp is seconds past epoch
            System.DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // The base value has Unspecified kind, which ToLocalTime treats as UTC. For example,
            // 86400 is one day past the epoch, shifted to the device's local time.
            dtDateTime = dtDateTime.AddSeconds(unixTimeStamp).ToLocalTime();
            return dtDateTime;
        }
    }
}
