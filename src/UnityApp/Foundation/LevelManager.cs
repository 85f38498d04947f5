using UnityEngine;

namespace UnityApp.Foundation
{
    [System.Serializable]
    public class Level
    {
        public LevelKey key;
        public string scoreKey;
    }

    public static class LevelManager
    {
        private const string LAST_SELECTED_LEVEL = "last_selected_level";

        public static int GetLastSelectedLevelIndex()
        {
            return PlayerPrefs.GetInt(LAST_SELECTED_LEVEL);
        }

        /// <summary>
        /// Stores the choice and returns the level's score key, its name when no level is set up.
        /// </summary>
        public static string SelectLevel(LevelKey key)
        {
            PlayerPrefs.SetInt(LAST_SELECTED_LEVEL, (int)key);
            foreach (Level level in AppConfig.GetLevels())
            {
                if (level.key == key)
                {
                    return level.scoreKey;
                }
            }
            return key.ToString();
        }
    }
}
