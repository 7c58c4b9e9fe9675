using System;
using System.Collections.Generic;
using System.Globalization;

using SollaVik;

using SimpleJSON;

using UnityEngine;

using Object = UnityEngine.Object;
using StringUtils = SollaVik.Utils.StringUtils;

namespace SollaVik.Localisation
{
    /// <summary>
    /// This class will be in charge of loading all translations and providing translation methods
    /// to all the other systems.
    /// </summary>
    public static class LocalisationManager
    {
        /// <summary>
        /// Structure that keeps an internal data source.
        /// </summary>
        private struct DataSource
        {
            /// <summary>
            /// A unique id for the CSV file this data belongs to.
            /// </summary>
            public string fileID;

            /// <summary>
            /// The path for this data.
            /// </summary>
            public string path;

            /// <summary>
            /// The actual data belonging to this file, stored in a hashtable structure.
            /// </summary>
            public JSONNode data;
        }

        // Available data sources to load translations from
        private const string ID_UI = "UI";

        /// <summary>
        /// Is this class done loading everything from its internal lists?
        /// </summary>
        public static bool hasLoaded = false;

        /// <summary>
        /// The hard-coded list of languages supported by this game. If you want to add more translations, make
        /// sure to add the languages here as well.
        /// </summary>
        private static List<string> availableLanguages = new List<string>() 
        {
                "en-US", "ar-SA", "zh-CN", "zh-TW", "cs-CZ", "nl-NL", "fr-FR", "de-DE", "hu-HU", "it-IT",
                "ja-JP", "ko-KR", "nb-NO", "pl-PL", "pt-BR", "pt-PT", "ru-RU", "es-ES", "es-MX", "tr-TR"
        };

		/// <summary>
		/// The language currently active in the game.
		/// </summary>
		public static string currentLang = "en-US";
		/// <summary>
		/// Falls back to the raw culture code when the culture list has no display name for it.
		/// </summary>
		public static string CurrentLangDisplayName
		{
			get {
				if(languageDict.ContainsKey(currentLang)) {
					return languageDict[currentLang];
				}

				return currentLang;
			}
		}

		/// <summary>
		/// A pattern designating for the language being used in a path.
		/// </summary>
		private const string LANG = "[lang]";
        
		/// <summary>
		/// The main path for this language. Make sure you have a folder with the same name as each language under this
        /// path, in which you should put all the translation JSON data source files.
		/// </summary>
		private const string MAIN_PATH = "Localisation/[lang]/";
        
		/// <summary>
		/// The default player preferences key to use when saving the latest user preferences on languages.
		/// </summary>
		private const string PLAYER_PREFS_KEY = "LocalisationString";

        private static Dictionary<string, JSONNode> _datas;

        /// <summary>
        /// A structure for adding custom data types with their own paths to load. You can have custom data types like general,
        /// credits etc. as fileIDs, with their own folder paths. All these will be loaded into the localisation system to offer
        /// translations to your whole game but each data type can then be easily fetched by doing LocalisationManager.GetDataSource
        /// with the custom ID of the data type that was used when added to the internal list of data types.
        /// </summary>
        private struct DataType
        {
            /// <summary>
            /// The unique ID of this data type.
            /// </summary>
            public string id;

            /// <summary>
            /// The custom path to load its translations from.
            /// </summary>
            public string path;
        }

        /// <summary>
        /// A list of data types to access all loaded data sources for this class.
        /// </summary>
        private static List<DataType> _textDataTypes = new List<DataType>();

        /// <summary>
        /// A hard-code attempt to convert between proper cultural names and actual written out language names.
        /// </summary>
        private static Dictionary<string, string> languageDict;

        /// <summary>
        /// The message to dispatch when the users changes his language setting
        /// </summary>
        private static LocalisationMessages.NLocalisationChange _changeMsg = new LocalisationMessages.NLocalisationChange();

        /// <summary>
        /// Initialises this manager by loading the current language active on the system.
        /// This should be only needed to be called once when the game starts.
        /// </summary>
        /// <param name="currentLang">The language to initialise the system with. This may actually be loaded from the user preferences, i.e. this is a default language.</param>
        public static void Initialise(string currentLang = "en-US")
        {
            // The early return makes repeat calls free. GetDataSource relies on this, because it
            // calls Initialise on every lookup.
            if (hasLoaded)
            {
                return;
            }

			// The hasLoaded guard blocks a second run, so this Add runs only once, unless loading
			// fails and leaves hasLoaded false.
			GetLanguageList();
            
			// Register the main UI data type
			_textDataTypes.Add(new DataType { id = ID_UI });

            if (PlayerPrefs.HasKey(PLAYER_PREFS_KEY))
            {
                // The saved preference beats both the parameter and the device language.
                currentLang = PlayerPrefs.GetString(PLAYER_PREFS_KEY);
            }
            else
            {
                currentLang = GetDefaultLanguage();
            }

            // Finally, start loading the languages from any data types that we added above
            LoadNewLanguage(currentLang);
        }

        /// <summary>
        /// Get the default from the system settings.
        /// Default to English if failing.
        /// </summary>
        private static string GetDefaultLanguage()
        {
			string currentCulture = string.Empty;
			CultureInfo cultureInfo = CultureInfo.CurrentCulture;
			if(cultureInfo != null) {
				currentCulture = cultureInfo.Name;
			}

			// PreciseLocale's id, with "_" changed to "-", replaces the CultureInfo name whenever
			// it is not empty.
			if(!string.IsNullOrEmpty(PreciseLocale.GetLanguageID())) {
				currentCulture = PreciseLocale.GetLanguageID().Replace("_", "-");
			}

			if(!string.IsNullOrEmpty(currentCulture)) 
			{
				Debug.Log("CULTUREINFO LANGUAGE: " + currentCulture);
			
				// An exact match is used first. Failing that, a language prefix maps to one chosen
				// regional variant. Codes with no match fall through to the
				// Application.systemLanguage table, then to "en-US".
				if(availableLanguages.Contains(currentCulture)) {
					return (currentCulture);
				} else if(currentCulture.StartsWith("en-")) {
					return ("en-US");
				} else if(currentCulture.StartsWith("ar-")) {
					return ("ar-SA");
				} else if(currentCulture.StartsWith("zh-")) {
                    return ("zh-CN");
                }else if(currentCulture.StartsWith("nl-")) {
                    return ("nl-NL");
                }else if(currentCulture.StartsWith("fr-")) {
				    return ("fr-FR");
				} else if(currentCulture.StartsWith("de-")) {
                    return ("de-DE");
                }else if(currentCulture.StartsWith("it-")) {
                    return ("it-IT");
                }else if(currentCulture.StartsWith("nn-")) {
                    return ("nb-NO");
                } else if(currentCulture.StartsWith("pt-")) {
                    return "pt-BR";
                } else if(currentCulture.StartsWith("es-")) {
                    return "es-MX";
                } 
			}

			switch (Application.systemLanguage)
			{
				case SystemLanguage.Arabic:
					return "ar-SA";

				case SystemLanguage.Chinese:
				case SystemLanguage.ChineseSimplified:
					return "zh-CN";

				case SystemLanguage.ChineseTraditional:
					return "zh-TW";

				case SystemLanguage.Czech:
					return "cs-CZ";

				case SystemLanguage.Dutch:
					return "nl-NL";

				case SystemLanguage.French:
					return "fr-FR";

				case SystemLanguage.German:
					return "de-DE";

				case SystemLanguage.Hungarian:
					return "hu-HU";

				case SystemLanguage.Italian:
					return "it-IT";

				case SystemLanguage.Japanese:
					return "ja-JP";

				case SystemLanguage.Korean:
					return "ko-KR";

				case SystemLanguage.Norwegian:
					return "nb-NO";

				case SystemLanguage.Polish:
					return "pl-PL";

				case SystemLanguage.Portuguese:
					return "pt-PT";

				case SystemLanguage.Russian:
					return "ru-RU";

				case SystemLanguage.Spanish:
					return "es-ES";

				case SystemLanguage.Turkish:
					return "tr-TR";

				default:
					return "en-US";
			}
        }

        /// <summary>
        /// Loads data sources with JSON files based on the path of all data types
        /// that were registered in this class.
        /// </summary>
        public static void LoadNewLanguage(string newLang)
        {
            // Unsupported codes, including stale saved preferences, fall back to "en-US" and do
            // not fail.
            if (!availableLanguages.Contains(newLang))
            {
                Debug.LogError("Failed to get language " + newLang + " from supported language list. Will default to English");
                newLang = "en-US";
            }

            currentLang = newLang;
            // Replaced before loading, so a failed file leaves only the sources loaded before it.
            // hasLoaded is then not set and the change message is not sent.
            _datas = new Dictionary<string, JSONNode>();

            string langPath = MAIN_PATH.Replace(LANG, newLang);

            int n = _textDataTypes.Count;
            for (int i = 0; i < n; i++)
            {
                DataType type = _textDataTypes[i];

                // Path to the file = LangPath + id of the data. This is under the assumption that all language files are named after the id of the data type.
                string path = langPath + type.id;
                if (type.path != null)
                {
                    // Add the custom path if this data type has one specified
                    path = type.path.Replace(LANG, newLang);
                }

                // Load the text asset containing the data on this path
                TextAsset file = Resources.Load<TextAsset>(path);
                if (file == null)
                {
                    Debug.LogError("Failed to load language from file: " + path);
                    // Stops at the first missing or unparsable source, so later data types are not
                    // loaded at all.
                    return;
                }

                // Parse the JSON string contained within this file
                JSONNode data = JSON.Parse(file.text);
                if (data == null)
                {
                    Debug.LogError("Failed to parse JSON from path " + path + ": " + file.text);
                    return;
                }

                // Finally, we should try to store this data within a data source and have it ready
                // for all systems to fetch
                _datas.Add(type.id, data);
            }

            hasLoaded = true;
            SollaVik.Messenger.Dispatch(_changeMsg);
        }

        public static void ReloadCurrentLanguage()
        {
            if (!hasLoaded)
            {
                Initialise("en-US");
            }
            else
            {
                LoadNewLanguage(currentLang);
            }
        }

        /// <summary>
        /// Get the main UI text data source.
        /// </summary>
        public static JSONNode GetUI()
        {
            return GetDataSource(ID_UI);
        }

        /// <summary>
        /// This additional method allows you to register custom data sources to be loaded into this class. You may have
        /// specific translations for credits, store text or character names, which you want to keep separated. Register
        /// all such different files with this method. Please note that the pattern [lang] is a reserved pattern to signify
        /// the language currently active in the game and should never be used as your own ID for data sources.
        /// </summary>
        /// <param name="filename">The name of the JSON file, should be in the same path as all other language data sources.</param>
        /// <param name="customPath">The custom path to the file. You don't have to use this if your file is in the same path as the other
        /// language data types. You can however use this for creating elaborate folder structure.</param>
        public static void RegisterDataSource(string filename, string customPath = null)
        {
            _textDataTypes.Add(new DataType { id = filename, path = customPath });
        }

        /// <summary>
        /// A method to fetch the actual JSON translation data source of a given file.
        /// </summary>
        /// <param name="id">The unique ID of the specific CSV file to fetch data source from</param>
        public static JSONNode GetDataSource(string id)
        {
            // Loads on first use. On later calls it returns at once.
            Initialise("en-US");
            
            int i = _textDataTypes.FindIndex(src => src.id == id);
            if (i == -1)
            {
                Debug.LogError("There are not data source for the given type: " + id);
                return null;
            }

            // Throws KeyNotFoundException if the id is registered but its load was cut short.
            return _datas[_textDataTypes[i].id];
        }

        /// <summary>
        /// A method that finds a specified text value from a JSON data file. The value is found through an ID,
        /// which has to be a unique ID within the currently active language CSV file.
        /// </summary>
        /// <param name="jsonNodeIds">The unique ID of the node within the JSON file, e.g. 'visionaattori' may hold the translation data needed for all vision transcribers and so on. We could imagine a Translation ID to be 'Vision.Title.Text', where 'Vision' points to the specific sub-node in the JSON file holding all data,  'Title' holds all titles within this text field and 'Text' holds the actual texts to display.</param>
        /// <param name="isRandomising">Should randomised pick on JSON array entries within this given node?</param>
        public static string GetTextDataFromUI(List<string> jsonNodeIds, bool isRandomising = false)
        {
            return GetTextData(ID_UI, jsonNodeIds, isRandomising);
        }

        /// <summary>
        /// Gets the textdata from UI.
        /// </summary>
        public static string GetTextDataFromUI(List<string> jsonNodeIds, int arrayIndex)
        {
            return GetTextData(ID_UI, jsonNodeIds, arrayIndex);
        }

        /// <summary>
        /// A method that finds a specified text value from a JSON data file that should be a child of a specified node in the JSON file. 
        /// The value is found through an ID, which has to be a unique ID within the currently active language CSV file.
        /// </summary>
        /// <param name="id">The unique ID of the specific CSV file to fetch the data from.</param>
        /// <param name="jsonNodeIds">The unique ID of the node within the CSV file holding the data, e.g. 'visionaattori' may hold the translation data needed for all vision transcribers and so on. We could imagine a Translation ID to be 'Vision.Title.Text', where 'Vision' points to the specific sub-node in the JSON file holding all data,  'Title' holds all titles within this text field and 'Text' holds the actual texts to display.</param>
        /// <param name="isRandomising">The optional parameter to specifically a random value from an array of values for this specific data.</param>
        public static string GetTextData(string id, List<string> jsonNodeIds, bool isRandomising = false)
        {
            // Get the current data source
            JSONNode node = GetDataSource(id);

            int n = jsonNodeIds.Count;
            String nodes = string.Empty;

            // Scan through the individual nodes from breadth-first
            for (int i = 0; i < n; i++)
            {
                // Walks one key per level, e.g. ["Vision","Title","Text"] reads
                // node["Vision"]["Title"]["Text"].
                node = node[jsonNodeIds[i]];
                nodes += jsonNodeIds[i] + "/";
            }

            // Ensure we aren't seeking entries that don't exist
            if (node == null)
            {
                Debug.LogError("Trying to fetch text from a node that doesn't exist: '" + nodes + "'.");
                return string.Empty;
            }

            // Get the proper text for this node
            string text = node;
            if (isRandomising)
            {
                // Ensure we aren't seeking random values from a non-existing array
                if (node.AsArray == null)
                {
                    Debug.LogError("Trying to randomise a text data that doesn't contain an array: '" + nodes + "'. Will return normal text instead!");
                }
                else
                {
                    // Finally pick the random value
                    int index = UnityEngine.Random.Range(0, node.AsArray.Count);
                    text = node[index];
                }
            }

            // Converts line-ending markers before the text is returned.
            return StringUtils.ConvertEOL(text);
        }

        /// <summary>
        /// A method that finds a specified text value from a JSON data file that should be a child of a specified node in the JSON file. 
        /// The value is found through an ID, which has to be a unique ID within the currently active language CSV file.
        /// </summary>
        /// <param name="id">The unique ID of the specific CSV file to fetch the data from.</param>
        /// <param name="jsonNodeIds">The unique ID of the node within the CSV file holding the data, e.g. 'visionaattori' may hold the translation data needed for all vision transcribers and so on. We could imagine a Translation ID to be 'Vision.Title.Text', where 'Vision' points to the specific sub-node in the JSON file holding all data,  'Title' holds all titles within this text field and 'Text' holds the actual texts to display.</param>
        /// <param name="arrayIndex">The index of the entry to pick from the array of values for this specific data.</param>
        public static string GetTextData(string id, List<string> jsonNodeIds, int arrayIndex)
        {
            // Get the current data source
            JSONNode node = GetDataSource(id);

            int n = jsonNodeIds.Count;
            String nodes = string.Empty;

            // Scan through the individual nodes from breadth-first
            for (int i = 0; i < n; i++)
            {
                node = node[jsonNodeIds[i]];
                nodes += jsonNodeIds[i] + "/";
            }

            // Ensure we aren't seeking entries that don't exist
            if (node == null)
            {
                Debug.LogError("Trying to fetch text from a node that doesn't exist: '" + nodes + "'.");
                return string.Empty;
            }

            // Get the proper text for this node
            string text = node;

            // Ensure we aren't seeking values from a non-existing array
            if (node.AsArray == null)
            {
                Debug.LogError("Trying to randomise a text data that doesn't contain an array: '" + nodes + "'. Will return normal text instead!");
            }
            else
            {
                // Pick the value at the given index
                int index = UnityEngine.Random.Range(0, node.AsArray.Count);
                // The text comes from arrayIndex. The random index above is not used.
                text = node[arrayIndex];
            }

            return StringUtils.ConvertEOL(text);
        }

        /// <summary>
        /// Return language that isn't the current one
        /// </summary>
        public static string GetNextLanguage()
        {
			// Cycles through the list in order. The last entry, or a code not in the list, wraps
			// to the first.
			for(int i = 0; i < availableLanguages.Count - 1; i++) {
				if(currentLang == availableLanguages[i]) {
					return availableLanguages[i+1];
				}
			}

            // Return first in list
            return availableLanguages[0];
        }

		/// <summary>
		/// Arabic text goes through ArabicFixer before display. Every other language passes through
		/// unchanged.
		/// </summary>
		public static string FixLocalizationFormatting(string value) {
			// Format Arabic Language
			if(currentLang == "ar-SA") { 
				value = ArabicSupport.ArabicFixer.Fix(value, true, false); 
			}

			return value;
		}
		
		/// <summary>
		/// Create list of actual language names
		/// </summary>
		private static void GetLanguageList() {
		    languageDict = new Dictionary<string, string>();
		   
		    // Maps culture codes to display names. Add would throw if two cultures shared a Name.
		    CultureInfo[] cinfo = CultureInfo.GetCultures(CultureTypes.SpecificCultures | CultureTypes.InstalledWin32Cultures);
		    foreach (var culture in cinfo) {
				languageDict.Add(culture.Name, culture.DisplayName);
		    }
		}
    }
}
