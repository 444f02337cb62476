/*
 * Loads a flat JSON object of string pairs from a file and looks up text by key, falling back to
 * the key itself.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SelvaTro.Config
{
    class LanguageFile
    {
        private static Dictionary<string, string> lang = new Dictionary<string, string>();

        /// <summary>
        /// The argument is a file path and is replaced by the file's text before parsing. Any read
        /// or parse error empties the table, so every lookup then returns its key.
        /// </summary>
        public static void LoadFile(string _json)
        {
            try
            {
                _json = System.IO.File.ReadAllText(_json);
                lang = JsonConvert.DeserializeObject<Dictionary<string, string>>(_json);
            }
            catch
            {
                lang.Clear();
            }
        }

        /// <summary>
        /// A missing key and a key mapped to an empty string both return the key unchanged.
        /// </summary>
        public static string GetVal(string key)
        {
            string ret = "";
            try
            {
                if (lang.ContainsKey(key))
                {
                    ret = lang[key];
                }
            }
            catch
            {
                ret = "";
            }

            if (ret == "")
            {
                return key;
            }
            return ret;
        }
    }
}
