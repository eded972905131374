using System.Collections.Generic;

namespace Selnevel.Dpp.Dsf.ToolUtils
{
    /// <summary>
    /// Dictionary helpers that .NET Framework 4.8 does not provide.
    /// </summary>
    public static class DSFDictionaryExtension
    {
        /// <summary>
        /// Returns the value of the key, or null when the key is not in the dictionary.
        /// </summary>
        public static string GetValueOrDefault(this Dictionary<string, string> dictionary, string key)
        {
            string value;
            return dictionary.TryGetValue(key, out value) ? value : default(string);
        }
    }
}
