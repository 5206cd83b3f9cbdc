/*
 * Translates strings using resource tables embedded in the assembly, each named by a shared prefix
 * plus a two-letter language code. The static constructor lists the codes found and loads the
 * English table. Init may add a table for a chosen language. GetString and the Localize extension
 * look a key up in the chosen table first, then in English, and finally return the key itself.
 */
using System;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Resources;
using System.Linq.Expressions;

namespace ActionMan
{
    public static class Localizer
    {
        public static readonly string DefaultLanguage = "en";
        private static string[] Languages = null;
        public static string Language = null;
        static ResourceManager resManager = null;
        static ResourceManager resManagerDefault = null;
        static readonly string resPrefix = "ActionMan.Resources.lang_";
        static Localizer()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            string defRes = resPrefix + DefaultLanguage;
            // Takes the two characters after the prefix as the code, so
            // "ActionMan.Resources.lang_de.resources" yields "de".
            Languages = assembly.GetManifestResourceNames().
                Where(x => x.StartsWith(resPrefix)).
                Select(x => x.Substring(resPrefix.Length, 2)).
                ToArray()
            ;
            
            resManagerDefault = new ResourceManager(defRes, assembly);
            Language = DefaultLanguage;

        }

        /// <summary>
        /// Language is set even when no table exists for it; a manager is created only when the
        /// matching ".resources" name is embedded.
        /// </summary>
        public static void Init(string language)
        {
            Language = language;
            string specifiedResource = resPrefix + language;
            Assembly assembly = Assembly.GetExecutingAssembly();
            if( assembly.GetManifestResourceNames().Where(r => r == specifiedResource + ".resources").FirstOrDefault() != null)
            {
                resManager = new ResourceManager(specifiedResource, assembly);
            }

        }

        public static string Localize(this string str)
        {
            return GetString(str);
        }

        public static string GetString(string name)
        {
            string res;
            if (resManager != null)
            {
                res = resManager.GetString(name);
                if (res != null)
                    return res;
            }
            res = resManagerDefault.GetString(name);
            if (res != null)
                return res;
            // A key found in neither table, such as "Save", comes back unchanged as "Save".
            return name;
        }


        public static string PrefixToHumanName(string prefix)
        {
            switch(prefix)
            {
                case "en": return "English";
                case "ru": return "Русский";
                case "de": return "Deutsch";
                case "es": return "Español";
                case "fi": return "Suomi";
                case "fr": return "Français";
                case "pt": return "Português";
                case "zh": return "中文";
            }

            // Any code not listed above raises ArgumentException instead of returning a name.
            throw new ArgumentException("Unknown language prefix: " + prefix);
        }
    }
}
