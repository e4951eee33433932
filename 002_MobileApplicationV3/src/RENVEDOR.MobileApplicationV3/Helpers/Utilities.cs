/*
 * Helpers that wrap plain text as HTML and turn HTML into plain text.
 */
using System.Net;
using System.Text.RegularExpressions;

namespace Renvedor.MobileApplicationV3.Helpers
{
    public static class Utilities
    {
        public static string WrapHtmlFragment(string fragment, bool wrapInParagraph = true)
        {
            // Null or blank text passes through unchanged, and so does text that starts with a tag
            // after leading spaces. So "Hi" becomes "<p>Hi</p>", but " <b>Hi</b>" is unchanged.
            if (string.IsNullOrWhiteSpace(fragment) || fragment.TrimStart().StartsWith("<"))
            {
                return fragment;
            }

            return wrapInParagraph ? "<p>" + fragment + "</p>" : fragment;
        }

        public static string RemoveHtmlTags(this string value)
        {
            // Tags are removed first and entities decoded after, so "<p>A &amp; B </p>" gives "A &
            // B".
            return string.IsNullOrEmpty(value) ? value : WebUtility.HtmlDecode(Regex.Replace(value, "<[^>]*>", string.Empty)).Trim();
        }

        public static string CleanDocuments(string value, string alias)
        {
            return value;
        }
    }
}
