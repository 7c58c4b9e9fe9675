/*
 * Keeps the one SaveData instance and stores it as JSON in PlayerPrefs under a single key. Load
 * must run before Save, since saveData stays null until Load assigns it; when no key exists, Load
 * falls back to a new SaveData.
 */
using Obvaria.BlipBlop.Data;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Obvaria.BlipBlop.Managers
{
    public static class SaveManager
    {
        const string PREFS_KEY = "saveData";

        [InfoBox("if you want to edit save data in the editor inspector, press pause before editing. These values will be auto-updated every second to be as accurate as possible.", InfoMessageType.Warning)]
        public static SaveData saveData { get; private set; }

        public static void DeleteSaveData()
        {
            PlayerPrefs.DeleteKey(PREFS_KEY);
            PlayerPrefs.Save();
        }

        public static void Save()
        {
            // SaveValues runs first so that the serialised object holds the latest values.
            saveData.SaveValues();

            string aJsonString = JsonUtility.ToJson(saveData);
            PlayerPrefs.SetString(PREFS_KEY, aJsonString);
            // Written to disk now, so a save on pause outlasts the app being killed.
            PlayerPrefs.Save();
        }

        /// <summary>
        /// The flag is passed to LoadValues; GameManager passes false and fires the loaded data
        /// later.
        /// </summary>
        public static void Load(bool isTriggeringValuesUpdate = true)
        {
            if (PlayerPrefs.HasKey(PREFS_KEY))
            {
                string aJsonString = PlayerPrefs.GetString(PREFS_KEY);
                saveData = JsonUtility.FromJson<SaveData>(aJsonString);
            }
            else
            {
                saveData = new SaveData();
            }

            saveData.LoadValues(isTriggeringValuesUpdate, false);
        }
    }
}
