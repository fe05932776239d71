/*
 * Finds per-culture resource dictionaries among the application's merged dictionaries and detaches
 * them. It then merges English plus the closest match for the configured or current UI culture.
 * Initialize fills CultureList from the dictionary paths and then calls Install, which sets
 * CurrentCultureName. FindString later looks text up through whatever is merged at that point.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;

namespace Legion.Pelvevo
{
    internal class Internationalization
    {
        public static Internationalization Instance { get; }
        public string CurrentCultureName { get; private set; }
        public Dictionary<string, ResourceDictionary> CultureList { get; private set; }

        static Internationalization()
        {
            Instance = new Internationalization();
        }

        private Internationalization()
        {
            CurrentCultureName = "none";
            CultureList = new Dictionary<string, ResourceDictionary>();
        }

        public void Initialize()
        {
            Collection<ResourceDictionary> dicList =
                Application.Current.Resources.MergedDictionaries;

            // Example: a source containing i18n/ja-JP gives groups ja and JP, so the key is ja-JP;
            // with i18n/en group 2 is empty and the key is en.
            Regex regex = new Regex(@"i18n/([a-zA-Z]+)-?([a-zA-Z]+)?", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            // フォルダから言語リソースの参照を解決する
            // 　カルチャ名　＝　ディレクトリ名　となる事に注意
            foreach (ResourceDictionary dic in dicList)
            {
                if (dic.Source != null)
                {
                    string path = dic.Source.OriginalString;
                    var matches = regex.Matches(path);
                    foreach (var match in matches)
                    {
                        GroupCollection gc = ((Match)match).Groups;
                        string language = string.Format("{0}-{1}", gc[1], gc[2]);

                        if (gc[2].ToString() == "")
                        {
                            language = string.Format("{0}", gc[1]);
                        }

                        // Add throws if two dictionaries give the same culture name. A second
                        // Initialize call would find the re-inserted dictionaries again and throw
                        // here.
                        CultureList.Add(language, dic);
                    }
                }
            }

            // すべてを削除しておく
            foreach (KeyValuePair<string, ResourceDictionary> pair in CultureList)
            {
                // The dictionaries are removed in a separate pass because removing them inside the
                // loop over dicList would change the collection while it is being enumerated.
                dicList.Remove(pair.Value);
            }

            CultureInfo culture = CultureInfo.CurrentUICulture;
            try
            {
                // If the setting is missing, Get returns null and GetCultureInfo throws, as it
                // does for an unknown name; either way the catch falls back to the current UI
                // culture.
                culture = CultureInfo.GetCultureInfo(System.Configuration.ConfigurationManager.AppSettings.Get("force_cultrue"));
            }
            catch (Exception)
            {
                culture = CultureInfo.CurrentUICulture;
            }

            Install(culture);
        }
        private void Install(CultureInfo culture)
        {
            // Real Install
            string resourceKey = null;
            if (CultureList.ContainsKey(culture.Name))
            {
                resourceKey = culture.Name;
            }

            if (resourceKey == null)
            {
                CultureInfo findCulture = culture;
                // Walks up through parent cultures, for example from ja-JP to ja, and stops before
                // the invariant culture, whose name is empty.
                while (findCulture.Parent.Name != "")
                {
                    findCulture = findCulture.Parent;
                    if (CultureList.ContainsKey(findCulture.Name))
                    {
                        resourceKey = findCulture.Name;
                        break;
                    }
                }
            }

            // どちらもだめなら英語
            if (resourceKey == null)
            {
                resourceKey = "en";
            }

            Collection<ResourceDictionary> dicList = Application.Current.Resources.MergedDictionaries;

            if (resourceKey != "en")
            {
                // English goes first and the chosen culture after it, so keys in the chosen
                // dictionary win and any others fall back to English. CultureList must have an en
                // entry or this lookup throws. When the key is en, Insert at 1 needs at least one
                // other merged dictionary still present.
                dicList.Insert(0, CultureList["en"]);
            }

            dicList.Insert(1, CultureList[resourceKey]);
            CurrentCultureName = resourceKey;
        }

        public static string FindString(string key)
        {
            try
            {
                return Application.Current.FindResource(key).ToString();
            }
            catch (Exception)
            {
                // A missing resource, or any other failure, returns the key itself as the text.
                return key;
            }
        }
    }
}
