using System;
using System.Reflection;

namespace Renvedor.Mobile.Helpers
{
    /// <summary>
    /// Reflection checks for whether a type exposes a member of a given name. GetProperty and
    /// GetField with no binding flags find only public members, and the name match is
    /// case-sensitive.
    /// </summary>
    public static class ObjectExtension
    {
        public static bool HasProperty(this Type obj, string propertyName)
        {
            return obj.GetProperty(propertyName) != null;
        }

        public static bool HasField(this Type obj, string fieldName)
        {
            return obj.GetField(fieldName) != null;
        }

        /// <summary>
        /// Returns true when either lookup finds a member. The property lookup runs first, so the
        /// field lookup happens only when no public property matches.
        /// </summary>
        public static bool HasPropertyOrField(this Type obj, string name)
        {
            if (obj.GetProperty(name) != null) return true;
            if (obj.GetField(name) != null) return true;
            return false;
        }
    }
}
