/*
 * Loads the player's saved profile, language and settings into static fields at startup, and
 * writes them back to Unity PlayerPrefs whenever a property changes. InitializeAll runs four
 * loaders in sequence: PrefsStore.LoadAll fills PrefsStore's fields, Localization.Initialize
 * parses the bundled language table and picks the current language, and ToggleSettings and
 * ServerConfig then reload their own saved values. Most PrefsStore properties pair a private
 * static field with a setter that writes the matching PreferenceKeys entry and calls
 * PlayerPrefs.Save at once. Reads therefore come from memory, and every change is on disk before
 * its setter returns.
 */
using System.Text;

public class GameBootstrap
{
    /// <summary>
    /// Call this before other code reads these statics. Until it runs, each PrefsStore field holds
    /// its initializer value and every ToggleSettings getter returns false. Localization.Initialize
    /// publishes a language-change event through EventHub.Instance, so that hub must be reachable
    /// at this point.
    /// </summary>
    public static void InitializeAll()
    {
        PrefsStore.LoadAll();
        Localization.Initialize();
        // Missing toggle keys default to 1, so a fresh install starts with sound, vibration and
        // invitations on.
        ToggleSettings.LoadToggles();
        ServerConfig.LoadCachedUrls();
    }

    public class PrefsStore
    {
        /// <summary>
        /// Reads straight into the backing fields rather than through the setters, so loading
        /// writes nothing back and triggers no Save, except for the last two lines. A missing key
        /// yields the default given here: empty text, 0 or "0". Password and IsTableMaster are not
        /// read, so they keep their in-memory values.
        /// </summary>
        public static void LoadAll()
        {
            playerName = UnityEngine.PlayerPrefs.GetString(PreferenceKeys.UnameKey, string.Empty);
            displayName = UnityEngine.PlayerPrefs.GetString(PreferenceKeys.DispNameKey, string.Empty);
            userId = UnityEngine.PlayerPrefs.GetInt(PreferenceKeys.UserIdKey, 0);
            accountToken = UnityEngine.PlayerPrefs.GetString(PreferenceKeys.LipKey, string.Empty);
            avatarId = UnityEngine.PlayerPrefs.GetString(PreferenceKeys.MarkidKey, string.Empty);
            sessionId = UnityEngine.PlayerPrefs.GetString(PreferenceKeys.SessionKey, string.Empty);
            // Balances and the LQ value are stored as decimal text, so they read back whole.
            goldBalance = long.Parse(UnityEngine.PlayerPrefs.GetString(PreferenceKeys.CashGoldKey, "0"));
            // Text that is not a valid integer makes long.Parse throw FormatException, and a value
            // past long's range throws OverflowException. Either one stops LoadAll and leaves
            // every later field at its previous value.
            chipBalance = long.Parse(UnityEngine.PlayerPrefs.GetString(PreferenceKeys.CashSilverKey, "0"));
            userLq = long.Parse(UnityEngine.PlayerPrefs.GetString(PreferenceKeys.UserLqKey, "0"));
            vip = UnityEngine.PlayerPrefs.GetInt(PreferenceKeys.LevelKey, 0);
            levelPercent = UnityEngine.PlayerPrefs.GetInt(PreferenceKeys.LevelPercentKey, 0);
            levelName = UnityEngine.PlayerPrefs.GetString(PreferenceKeys.LevelNameKey, string.Empty);
            facebookAvatarId = UnityEngine.PlayerPrefs.GetString(PreferenceKeys.FacebookIdSnakeKey, string.Empty);
            loginType = UnityEngine.PlayerPrefs.GetInt(PreferenceKeys.IsFirstTimeLoginFacebookKey, 0);
            disId = UnityEngine.PlayerPrefs.GetString(PreferenceKeys.DisIdKey, string.Empty);
            currentGameId = UnityEngine.PlayerPrefs.GetString(PreferenceKeys.CurrentGameIdKey, string.Empty);
            facebookId = UnityEngine.PlayerPrefs.GetString(PreferenceKeys.FacebookIdKey, string.Empty);
            profileImageUrl = UnityEngine.PlayerPrefs.GetString(PreferenceKeys.AvatarUrlKey, string.Empty);
            defaultIp = UnityEngine.PlayerPrefs.GetString(PreferenceKeys.DefaultipKey, string.Empty);
            ipList = UnityEngine.PlayerPrefs.GetString(PreferenceKeys.IplistKey, string.Empty);
            listGame = UnityEngine.PlayerPrefs.GetString(PreferenceKeys.ListGameKey, string.Empty);
            isLoadedConfig = UnityEngine.PlayerPrefs.GetInt(PreferenceKeys.IsLoadedConfigKey, 0);
            configJson = UnityEngine.PlayerPrefs.GetString(PreferenceKeys.ConfigKey, string.Empty);
            // These two assign through the public properties instead of the fields, so each one
            // writes its value straight back to PlayerPrefs and calls Save during loading.
            TypePlayGameTlmn = UnityEngine.PlayerPrefs.GetInt(PreferenceKeys.TypePlayGameTlmnKey, 0);
            TypePlayGameSam = UnityEngine.PlayerPrefs.GetInt(PreferenceKeys.TypePlayGameSamKey, 0);
        }

        private static string playerName = string.Empty;
        public static string PlayerName
        {
            get
            {
                return playerName;
            }
            set
            {
                playerName = value;
                UnityEngine.PlayerPrefs.SetString(PreferenceKeys.UnameKey, playerName);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        private static string displayName = string.Empty;
        public static string DisplayName
        {
            get
            {
                // An unset display name falls back to the login name. With displayName empty and
                // playerName "p1", the getter returns "p1". After ClearSession, which empties
                // DisplayName but keeps PlayerName, this getter returns PlayerName.
                return displayName == null || displayName.Length == 0 ? playerName : displayName;
            }
            set
            {
                displayName = value;
                UnityEngine.PlayerPrefs.SetString(PreferenceKeys.DispNameKey, displayName);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        private static long userLq = 0;
        public static long UserLq
        {
            get
            {
                return userLq;
            }
            set
            {
                userLq = value;
                // Saved as text, like the balances, so a value above int range survives. LoadAll
                // parses it back with long.Parse.
                UnityEngine.PlayerPrefs.SetString(PreferenceKeys.UserLqKey, userLq.ToString());
                UnityEngine.PlayerPrefs.Save();
            }
        }

        private static int userId = 0;
        public static int UserId
        {
            get
            {
                return userId;
            }
            set
            {
                userId = value;
                UnityEngine.PlayerPrefs.SetInt(PreferenceKeys.UserIdKey, userId);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        private static string accountToken = string.Empty;
        public static string AccountToken
        {
            get
            {
                return accountToken;
            }
            set
            {
                accountToken = value;
                UnityEngine.PlayerPrefs.SetString(PreferenceKeys.LipKey, accountToken);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        private static string password = string.Empty;
        /// <summary>
        /// Held in memory only: the key a password was once saved under is deleted, so no password
        /// is kept on the device.
        /// </summary>
        public static string Password
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
                UnityEngine.PlayerPrefs.DeleteKey(PreferenceKeys.PasswordKey);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        private static string avatarId = string.Empty;


        private static string sessionId = string.Empty;
        public static string SessionId
        {
            get
            {
                return sessionId;
            }
            // Because the setter is private, only SaveAll and ClearSession change the session id
            // within this class, and each of them also persists it.
            private set
            {
                sessionId = value;
                UnityEngine.PlayerPrefs.SetString(PreferenceKeys.SessionKey, sessionId);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        private static long goldBalance = 0;
        public static long GoldBalance
        {
            get
            {
                return goldBalance;
            }
            set
            {
                goldBalance = value;
                // PlayerPrefs has no 64-bit integer setter, and SetInt holds only 32 bits, so the
                // long is saved as decimal text. For example, 5000000000 is stored as "5000000000"
                // and LoadAll reads it back exactly.
                UnityEngine.PlayerPrefs.SetString(PreferenceKeys.CashGoldKey, goldBalance.ToString());
                UnityEngine.PlayerPrefs.Save();
            }
        }

        private static long chipBalance = 0;
        public static long ChipBalance
        {
            get
            {
                return chipBalance;
            }
            set
            {
                chipBalance = value;
                UnityEngine.PlayerPrefs.SetString(PreferenceKeys.CashSilverKey, chipBalance.ToString());
                UnityEngine.PlayerPrefs.Save();
            }
        }

        private static int vip = 0;
        public static int Vip
        {
            get
            {
                return vip;
            }
            set
            {
                vip = value;
                UnityEngine.PlayerPrefs.SetInt(PreferenceKeys.LevelKey, vip);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        private static int levelPercent;
        public static int LevelPercent
        {
            get
            {
                return levelPercent;
            }
            set
            {
                levelPercent = value;
                UnityEngine.PlayerPrefs.SetInt(PreferenceKeys.LevelPercentKey, levelPercent);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        private static string levelName = string.Empty;
        public static string LevelName
        {
            get
            {
                return levelName;
            }
            set
            {
                levelName = value;
                UnityEngine.PlayerPrefs.SetString(PreferenceKeys.LevelNameKey, levelName);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        private static string facebookAvatarId = string.Empty;
        public static string FacebookAvatarId
        {
            get
            {
                return facebookAvatarId;
            }
            set
            {
                facebookAvatarId = value;
                UnityEngine.PlayerPrefs.SetString(PreferenceKeys.FacebookIdSnakeKey, facebookAvatarId);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        private static int loginType = 0;
        public static int LoginType
        {
            get
            {
                return loginType;
            }
            set
            {
                loginType = value;
                UnityEngine.PlayerPrefs.SetInt(PreferenceKeys.IsFirstTimeLoginFacebookKey, loginType);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        private static string disId = string.Empty;
        public static string DisId
        {
            get
            {
                return disId;
            }
            set
            {
                disId = value;
                UnityEngine.PlayerPrefs.SetString(PreferenceKeys.DisIdKey, disId);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Changes memory only. Unlike its neighbours, this setter writes nothing to PlayerPrefs,
        /// so a value set here is not what LoadAll reads from its key on the next start.
        /// </summary>
        public static string AvatarId
        {
            get
            {
                return avatarId;
            }
            set
            {
                avatarId = value;
            }
        }

        private static bool isTableMaster = false;
        /// <summary>
        /// Never persisted and never loaded, so it starts false on every launch; ClearSession also
        /// resets it to false.
        /// </summary>
        public static bool IsTableMaster
        {
            get
            {
                return isTableMaster;
            }
            set
            {
                isTableMaster = value;
            }
        }


        private static string currentGameId = string.Empty;
        public static string CurrentGameId
        {
            get
            {
                return currentGameId;
            }
            set
            {
                currentGameId = value;
                UnityEngine.PlayerPrefs.SetString(PreferenceKeys.CurrentGameIdKey, currentGameId);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        private static string facebookId = string.Empty;
        public static string FacebookId
        {
            get
            {
                return facebookId;
            }
            set
            {
                facebookId = value;
                UnityEngine.PlayerPrefs.SetString(PreferenceKeys.FacebookIdKey, facebookId);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        private static string profileImageUrl = string.Empty;
        public static string ProfileImageUrl
        {
            get
            {
                return profileImageUrl;
            }
            set
            {
                profileImageUrl = value;
                UnityEngine.PlayerPrefs.SetString(PreferenceKeys.AvatarUrlKey, profileImageUrl);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        private static string defaultIp = string.Empty;
        public static string DefaultIp
        {
            get
            {
                return defaultIp;
            }
            set
            {
                defaultIp = value;
                UnityEngine.PlayerPrefs.SetString(PreferenceKeys.DefaultipKey, defaultIp);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        private static string ipList = string.Empty;
        public static string IpList
        {
            get
            {
                return ipList;
            }
            set
            {
                ipList = value;
                UnityEngine.PlayerPrefs.SetString(PreferenceKeys.IplistKey, ipList);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        private static string listGame = string.Empty;
        public static string ListGame
        {
            get
            {
                return listGame;
            }
            set
            {
                listGame = value;
                UnityEngine.PlayerPrefs.SetString(PreferenceKeys.ListGameKey, listGame);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        private static int isLoadedConfig = 0;
        public static int IsLoadedConfig
        {
            get
            {
                return isLoadedConfig;
            }
            set
            {
                isLoadedConfig = value;
                UnityEngine.PlayerPrefs.SetInt(PreferenceKeys.IsLoadedConfigKey, isLoadedConfig);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        private static string configJson = string.Empty;
        public static string ConfigJson
        {
            get
            {
                return configJson;
            }
            set
            {
                configJson = value;
                UnityEngine.PlayerPrefs.SetString(PreferenceKeys.ConfigKey, configJson);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        private static int typePlayGameTlmn = 0;
        public static int TypePlayGameTlmn
        {
            get
            {
                return typePlayGameTlmn;
            }
            set
            {
                typePlayGameTlmn = value;
                UnityEngine.PlayerPrefs.SetInt(PreferenceKeys.TypePlayGameTlmnKey, typePlayGameTlmn);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        private static int typePlayGameSam = 0;
        public static int TypePlayGameSam
        {
            get
            {
                return typePlayGameSam;
            }
            set
            {
                typePlayGameSam = value;
                UnityEngine.PlayerPrefs.SetInt(PreferenceKeys.TypePlayGameSamKey, typePlayGameSam);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Overwrites the whole session in one call at the cost of nine separate saves; avatarId
        /// goes straight to the field and is not persisted.
        /// </summary>
        public static void SaveAll(string playerName, string displayName, string password, string accountToken, string sessionId,
            long goldBalance, long chipBalance, int vip, string levelName, string avatarId)
        {
            PlayerName = playerName;
            DisplayName = displayName;
            Password = password;
            AccountToken = accountToken;
            SessionId = sessionId;
            GoldBalance = goldBalance;
            ChipBalance = chipBalance;
            Vip = vip;
            LevelName = levelName;
            avatarId = avatarId;
        }

        /// <summary>
        /// Logs the session out field by field through the setters, so each persisted value is
        /// overwritten and saved one at a time. PlayerName, UserId, UserLq and the server, game and
        /// Facebook values are left as they were, so the next start still reads them.
        /// </summary>
        public static void ClearSession()
        {
            DisplayName = string.Empty;
            Password = string.Empty;
            AccountToken = string.Empty;
            SessionId = string.Empty;
            GoldBalance = 0L;
            ChipBalance = 0L;
            Vip = 0;
            LevelName = string.Empty;
            AvatarId = string.Empty;
            IsTableMaster = false;
        }

    }

    /// <summary>
    /// Holds one parsed JSON object, keyed first by language code and then by text key, together
    /// with the selected language. languageTable is null until Initialize runs.
    /// </summary>
    public class Localization
    {
        private static Newtonsoft.Json.Linq.JObject languageTable;

        /// <summary>
        /// Guards Initialize, so a second call neither reparses the table nor publishes the
        /// language event again.
        /// </summary>
        private static bool isInitialized;

        public static void Initialize()
        {
            if (!isInitialized)
            {
                // Loads the text resource named res_langs through Resources.Load and parses its
                // whole text as a single JSON object.
                UnityEngine.TextAsset textAsset = UnityEngine.Resources.Load("res_langs") as UnityEngine.TextAsset;
                languageTable = Newtonsoft.Json.Linq.JObject.Parse(textAsset.text);
                // A saved device language wins; a missing or empty value falls back to "vn".
                // Assigning through the property publishes LangChanged, even on this first load.
                CurrentLanguage = !string.IsNullOrEmpty(UnityEngine.PlayerPrefs.GetString(PreferenceKeys.LangDeviceKey)) ? UnityEngine.PlayerPrefs.GetString(PreferenceKeys.LangDeviceKey) : FallbackLanguage;
                isInitialized = true;
            }
        }

        public static readonly string DefaultLanguage = "en";
        public static readonly string FallbackLanguage = "vn";
        /// <summary>
        /// Static field initializers run in declaration order, so FallbackLanguage is already set
        /// when this line runs. Moving this line above it would start currentLanguage as null.
        /// </summary>
        private static string currentLanguage = FallbackLanguage;
        public static string CurrentLanguage
        {
            get { return currentLanguage; }
            set
            {
                currentLanguage = value;
                var evt = 1;
                // Published on every assignment, even when the new value equals the old one, with
                // the constant 1 as payload.
                EventHub.Instance.Publish(EventGroup.APP, AppMessage.LangChanged, evt);
            }
        }

        public static string Translate(string key)
        {
            // Makes two lookups: first the language object, then the key inside it. A key absent
            // from that language gives a null entry here rather than an exception.
            var entry = languageTable[currentLanguage][key];
            string str = entry != null ? entry.ToString() : null;
            // A missing or empty translation comes back marked with the language. With key "play"
            // and language "vn", the result is "play-vn".
            if (string.IsNullOrEmpty(str))
                return key + "-" + currentLanguage;
            return str;
        }

        public static string Translate(string language, string key)
        {
            // Reads the named language regardless of CurrentLanguage, and has no marked fallback
            // like the one-argument overload.
            string str = languageTable[language][key].ToString();
            return str;
        }
    }
}
