using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace UnityApp.Foundation
{
    public class AppConfig : ScriptableObject
    {
        const string ASSET_NAME = "AppConfig";
        const string ASSET_PATH = "Pelravel/Foundation/AppConfig/Resources";
        const string ASSET_EXTENSION = ".asset";

        static AppConfig self;

        [SerializeField]
        UiConfig uiConfig = new UiConfig();

        [SerializeField]
        List<Level> levels = new List<Level>();

        [SerializeField]
        List<GameCenterInfo> gameCenterInfos = new List<GameCenterInfo>();

        [SerializeField]
        GameCenterConfig gameCenterConfig = new GameCenterConfig();

        [SerializeField]
        LocaleConfig localeConfig = new LocaleConfig();

        [SerializeField]
        SoundConfig sound = new SoundConfig();

        [SerializeField]
        List<Links> links = new List<Links>();

        [SerializeField]
        AdSchemeConfig adScheme = new AdSchemeConfig();

        [SerializeField]
        RateAppConfig rateApp = new RateAppConfig();

        [SerializeField]
        InventoryConfig inventory = new InventoryConfig ();

        /// <summary>
        /// This variable is used to remember the unfolded state of
        /// the foldouts in the appInspector
        /// </summary>
        public bool isUiViewExpanded;
        public bool isLevelExpanded;
        public bool isGameCenterExpanded;
        public bool isLanguageExpanded;
        public bool isSoundExpanded;
        public bool isLinkExpanded;
        public bool isInventoryExpanded;

        public static AppConfig GetInstance()
        {
            if (self == null)
            {
                self = (Resources.Load(ASSET_NAME) as AppConfig);

                if(self == null)
                {
                    self = ScriptableObject.CreateInstance<AppConfig>();
                }
            }
            return self;
        }

        public static AdSchemeConfig GetAdSchemeConfig()
        {
            return GetInstance().adScheme;
        }

        public static List<Level> GetLevels()
        {
            return GetInstance().levels;
        }

        public static List<GameCenterInfo> GetGameCenterInfo()
        {
            return GetInstance().gameCenterInfos;
        }

        public static GameCenterConfig GetGameCenterConfig()
        {
            return GetInstance().gameCenterConfig;
        }

        public static LocaleConfig GetLocaleConfig()
        {
            return GetInstance().localeConfig;
        }

        public static InventoryConfig GetInventoryConfig()
        {
            return GetInstance().inventory;
        }

        public static UiConfig GetUiConfig()
        {
            return GetInstance().uiConfig;
        }

        public static RateAppConfig GetRateAppConfig()
        {
            return GetInstance().rateApp;
        }

        public static SoundConfig GetSoundConfig()
        {
            return GetInstance().sound;
        }

        public static List<Links> GetLinks()
        {
            return GetInstance().links;
        }



        static void DirtyEditor()
        {
#if UNITY_EDITOR
            UnityEditor.EditorUtility.SetDirty(GetInstance());
#endif
        }

        public static void SettingsChanged()
        {
            DirtyEditor();
        }

        public static void WriteFile(string directory, string filename, string contents)
        {
            string path = Path.Combine(Application.dataPath, directory);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            path = Path.Combine(path, filename);
            File.WriteAllText(path, contents);
        }
    }
}
