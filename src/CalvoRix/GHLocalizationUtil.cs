/*
 * Loads the key=value text resource for GHConfig.CURRENT_LANGUAGE into a per-language table when
 * GInit runs. Lookups go through a static method that reads the singleton instance. GInit must run
 * before GetLocalizedString can return anything but an empty string.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace CalvoRix
{
    public class GHLocalizationUtil : FenreNixMonoSingleton<GHLocalizationUtil>
    {
        public void GInit()
        {
            LoadStrings();
        }

        void Start()
        {
            
        }

        /// <summary>
        /// The outer key is a language code such as "ko"; the inner dictionary maps an entry name
        /// to its text in that language.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> stringParams =
            new Dictionary<string, Dictionary<string, string>>();
        
        private void LoadStrings()
        {
            string lanCode = GHConfig.CURRENT_LANGUAGE;
            string lanName = "English (en)";
            if (lanCode == "zh-CN")
            {
                lanName = "Chinese (Simplified) (zh-Hans)";
            }
            else if (lanCode == "zh-TW")
            {
                lanName = "Chinese (Traditional) (zh-Hant)";
            }
            else if (lanCode == "ko")
            {
                lanName = "Korean (ko)";
            }
            else if (lanCode == "ja")
            {
                lanName = "Japanese (ja)";
            }
            else if (lanCode == "th")
            {
                lanName = "Thai (th)";
            }
            else if (lanCode == "pt")
            {
                lanName = "Portuguese (pt)";
            }
            else if (lanCode == "en")
            {
                lanName = "English (en)";
            }
            else if (lanCode == "id")
            {
                lanName = "Indonesian (id)";
            }
            else if (lanCode == "it")
            {
                lanName = "Italian (it)";
            }
            else if (lanCode == "fr")
            {
                lanName = "French (fr)";
            }
            else if (lanCode == "de")
            {
                lanName = "German (de)";
            }
            else
            {
                // Any unlisted code, e.g. "es", falls back to English and also rewrites
                // GHConfig.CURRENT_LANGUAGE, so GetLocalizedString later looks up "en" and finds
                // the table loaded here.
                lanName = "English (en)";
                GHConfig.CURRENT_LANGUAGE = "en";
                lanCode = "en";
                GHDebug.Log("不认识的语言，设置为英语");
            }
            
            // A language already loaded is not read again, so repeated GInit calls for the same
            // code do nothing.
            if (stringParams.ContainsKey(lanCode))
            {
                GHDebug.Log(lanCode+"已经处理过了");
                return;
            }

            var v = new Dictionary<string, string>();
      
            //load lan text
            TextAsset jsonTxt = Resources.Load("FenreNixInternationalUnity/FenreNixInternationalLanguage/"+lanName) as TextAsset;
            // The resource named by lanName must exist as a TextAsset. A "\r\n" pair is split by
            // "\r" and then "\n", which leaves an empty entry between them; it has no '=' and is
            // dropped below.
            string[] lines = Regex.Split(jsonTxt.text, "\n|\r|\r\n");
            foreach (string l in lines)
            {
                // The limit of two keeps any later '=' inside the value, e.g. "a=b=c" gives key
                // "a" and value "b=c".
                string[] kv = l.Split(new[] { '=' }, 2);

                if (kv.Length > 1)
                {
                    // A key repeated in the file makes Dictionary.Add throw, so the load ends
                    // before the table is stored.
                    v.Add(kv[0], kv[1]);
                }
            }
            
            stringParams.Add(lanCode,v);
        }

        /// <summary>
        /// Returns an empty string when the current language was never loaded or has no such entry.
        /// </summary>
        public static string GetLocalizedString(string entryName)
        {
            string currentLanguage = GHConfig.CURRENT_LANGUAGE;
            
            if (GHLocalizationUtil.Instance.stringParams.ContainsKey(currentLanguage))
            {
                Dictionary<string, string> v = GHLocalizationUtil.Instance.stringParams[currentLanguage];
                if (v.ContainsKey(entryName))
                {
                    return v[entryName];
                }
            }

            return "";
        }
        
        // Update is called once per frame
        void Update()
        {
            
        }
    }
}
