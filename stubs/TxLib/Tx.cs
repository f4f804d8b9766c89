// Stand-in for the Unclassified.TxLib package, which is not served: the three calls that the program
// makes, over a plain XML dictionary, <translation><culture name="..."><text key="...">...</text>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;

namespace Unclassified.TxLib
{
    public static class Tx
    {
        static Dictionary<string, Dictionary<string, string>> texts = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        static string culture = "";

        /// <summary>
        /// Reads the dictionary from the named resource of the program's assembly.
        /// </summary>
        public static void LoadFromEmbeddedResource(string name)
        {
            using (Stream stream = Assembly.GetEntryAssembly().GetManifestResourceStream(name))
            {
                foreach (XElement cultureElement in XDocument.Load(stream).Root.Elements("culture"))
                {
                    Dictionary<string, string> cultureTexts = new Dictionary<string, string>();
                    foreach (XElement text in cultureElement.Elements("text"))
                        cultureTexts[(string)text.Attribute("key")] = text.Value;
                    texts[(string)cultureElement.Attribute("name")] = cultureTexts;
                }
            }
        }

        public static void SetCulture(string name)
        {
            culture = name;
        }

        /// <summary>
        /// The text of the culture that was set, or the key itself where that culture has none.
        /// </summary>
        public static string T(string key)
        {
            if (texts.TryGetValue(culture, out Dictionary<string, string> cultureTexts) && cultureTexts.TryGetValue(key, out string text))
                return text;
            return key;
        }
    }
}
