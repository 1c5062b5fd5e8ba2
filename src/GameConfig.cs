/*
 * Holds process-wide configuration as static fields on several small classes, which other code
 * reads and changes directly, with no locking or change events. GameConfig carries ports, display
 * tables for hand ranks and placings, lookup dictionaries, runtime flags and identifiers.
 * ServerConfig carries service addresses, eight of which are backed by PlayerPrefs through their
 * setters and reloaded by LoadCachedUrls. ToggleSettings keeps three on/off switches as 0/1
 * integers in PlayerPrefs, and LoadToggles loads them at startup. TransportQueues holds two
 * outgoing packet lists, and the remaining classes hold fixed name strings.
 */
using System.Collections.Generic;

/// <summary>
/// Shared process-wide constants and mutable static state; nothing here is saved except FacebookAppId.
/// </summary>
public class GameConfig
{
    public GameConfig() { }

    internal const int ConnectionPortPrimary = 4123;
    internal const int ConnectionPortSecondary = 5200;

    /// <summary>
    /// Persisted under PreferenceKeys.HotlineKey, and the setter writes and saves on every
    /// assignment. The backing field starts empty.
    /// </summary>
    internal static string FacebookAppId
    {
        get
        {
            return facebookAppId;
        }
        set
        {
            facebookAppId = value;
            UnityEngine.PlayerPrefs.SetString(PreferenceKeys.HotlineKey, facebookAppId);
            UnityEngine.PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Nine Vietnamese display names with valid indexes 0 to 8, so reordering them changes which
    /// name an index shows.
    /// </summary>
    internal static string[] HandRankNames = new string[]
    {
        "Mậu Thầu", "Đôi", "Thú", "Sám Cô",
        "Sảnh", "Thùng", "Cù Lũ", "Tứ Quý", "Thùng Phá Sảnh"
    };
    /// <summary>
    /// Six names, with valid indexes 0 to 5.
    /// </summary>
    internal static string[] SpecialHandNames = new string[]
    {
        "3 Sảnh", "3 Thùng", "6 Đôi", "Đồng Hoa", "Sảnh Rồng", "Rồng Cuốn"
    };
    /// <summary>
    /// Has no initializer, so it is null until assigned, and reading Length before then throws
    /// NullReferenceException.
    /// </summary>
    internal static string[] gameIds;

    /// <summary>
    /// Seven entries that pair one for one with EmoteNames.effectNames: ef_u goes with the first
    /// and ef_den_lang with the last. Changing one list without the other breaks that pairing.
    /// </summary>
    internal static string[] PlaceNames = new string[]
    {
        "Ù", "Nhất", "Nhì", "Ba",
        "Bét", "Móm", "Đền Làng"
    };
    /// <summary>
    /// Null until assigned, like defaultAvatar below.
    /// </summary>
    internal static UnityEngine.Texture2D[] avatarTextures;

    internal static string serverIp = string.Empty;
    internal static string hotline = string.Empty;
    internal static UnityEngine.Texture2D defaultAvatar;
    internal static string apiSalt = "<API_SALT>";
    internal static string cachedConfig = string.Empty;
    internal static string cachedUrl = string.Empty;
    internal static string lastRegionCache = string.Empty;
    internal static int unreadMailCount = 0;
    internal static int sessionCounter = 0;
    internal static int typePlayGame = 0;
    /// <summary>
    /// Starts empty, as do the other dictionaries here. The indexer throws KeyNotFoundException for
    /// a missing key, so use TryGetValue or ContainsKey for lookups that can miss.
    /// </summary>
    internal static System.Collections.Generic.Dictionary<string, string>
        gameIpMap = new System.Collections.Generic.Dictionary<string, string>();
    internal static System.Collections.Generic.Dictionary<string, bool>
        gameTaiXiuMap = new System.Collections.Generic.Dictionary<string, bool>();
    internal static int tableId = 0;
    internal static long tableBet = 0L;
    internal static System.Collections.Generic.Dictionary<string, string>
        gameIconMap = new System.Collections.Generic.Dictionary<string, string>();
    internal static System.Collections.Generic.Dictionary<string, string>
        nameMap = new System.Collections.Generic.Dictionary<string, string>();
    internal static System.Collections.Generic.Dictionary<string, string>
        gameSceneMap = new System.Collections.Generic.Dictionary<string, string>();
    internal static System.Collections.Generic.List<long>
        betLevels = new System.Collections.Generic.List<long>();
    /// <summary>
    /// These connection and pause flags start false on every launch, and none of them is persisted.
    /// </summary>
    internal static bool isLoggedIn = false;
    internal static bool isConnecting = false;
    internal static bool isReconnecting = false;
    internal static bool isPaused = false;
    internal static bool checkMobileNetwork = false;
    /// <summary>
    /// These display and feature switches start true in memory only. Unlike ToggleSettings, they
    /// are not reloaded from PlayerPrefs, so a change lasts only until the process exits.
    /// </summary>
    internal static bool gameNotification = true;
    internal static bool isDebug = false;
    internal static bool isTaiXiuEnabled = true;
    internal static bool showChat = true;
    internal static bool showEmotes = true;
    internal static bool showAvatars = true;
    internal static bool autoSort = true;
    internal static bool vibrateOn = true;
    internal static bool atmEnabled = true;
    internal static bool rateEnabled = true;
    internal static System.Collections.Generic.List<string>
        disabledGameIds = new System.Collections.Generic.List<string>();
    internal static int avatarCount = 36;
    internal static int maxPlayers = 4;
    private static string facebookAppId = string.Empty;
    internal static string platformId = "unityv2_android_offical";
    internal static string appKey = "<APP_KEY>";
    internal static string clientGuid = "<CLIENT_GUID>";
    internal static string senderId = "<SENDER_ID>";
    internal static string projectNumber = "<PROJECT_NUMBER>";
    internal static int updateMode = 0;
    internal static string updateOption1 = "OK";
    internal static string updateOption2 = "Hủy bỏ";
    internal static string updateMessage = string.Empty;
    internal static string updateTarget = string.Empty;
    internal static string facebookPrivateAppId = string.Empty;
}
public class AssetFolders
{
    internal const string FolderPrefabs = "prefabs";
    internal const string FolderUi = "ui";
    internal const string FolderChip = "chip";
    internal const string FolderDice = "dice";
    internal const string FolderEmotions = "emotions";
    public AssetFolders() { }

}
/// <summary>
/// Two static lists of outgoing packets, one per packet type, both empty at start. List&lt;T&gt;
/// does no locking of its own, so concurrent producers and consumers must coordinate access
/// themselves.
/// </summary>
public class TransportQueues
{
    internal static System.Collections.Generic.List<
        com.cubeia.firebase.io.protocol.ServiceTransportPacket>
        serviceOutbox = new System.Collections.Generic.List
        <com.cubeia.firebase.io.protocol.ServiceTransportPacket>();
    internal static System.Collections.Generic.List<
        com.cubeia.firebase.io.protocol.GameTransportPacket>
        gameOutbox = new System.Collections.Generic.List
        <com.cubeia.firebase.io.protocol.GameTransportPacket>();
}
/// <summary>
/// Eight URL properties pair a private field with a setter that saves to PlayerPrefs. The other
/// fields are plain statics that reset on each launch.
/// </summary>
public class ServerConfig
{
    internal static string configLinksUrl = "http://config.example/config_links.json";
    internal static string cdnBaseUrl = "http://cdn.example:8081/unity/";
    internal static string avatarBaseUrl = "http://203.0.113.10:6600/avatar/";
    internal static string trackingUrl = "http://203.0.113.20:3000/clientsiam";
    /// <summary>
    /// Five slots in each array, all null until filled, with valid indexes 0 to 4.
    /// </summary>
    internal static string[] vuaBaiRankUrls = new string[5];
    internal static string[] caoThuRankUrls = new string[5];
    
    private static string groupUrl = string.Empty;


    private static string fanpageUrl = string.Empty;


    private static string doThuCardUrl = string.Empty;


    private static string doThuItemUrl = string.Empty;


    private static string vuaBaiIntroUrl = string.Empty;


    private static string huIntroUrl = string.Empty;
    /// <summary>
    /// configJson and fallbackUrl have no initializer, so they start null rather than empty, unlike
    /// the other strings here.
    /// </summary>
    internal static string configJson;
    internal static string fallbackUrl;


    private static string registerUrl = string.Empty;


    private static string updateInfoUrl = string.Empty;
    internal static string RegisterUrl
    {
        get
        {
            return registerUrl;
        }
        set
        {
            registerUrl = value;
            UnityEngine.PlayerPrefs.SetString(PreferenceKeys.UrlDisRegisterKey, registerUrl);
            UnityEngine.PlayerPrefs.Save();
        }
    }
    internal static string UpdateInfoUrl
    {
        get
        {
            return updateInfoUrl;
        }
        set
        {
            updateInfoUrl = value;
            UnityEngine.PlayerPrefs.SetString(PreferenceKeys.UrlDisGetUpdateInfoKey, updateInfoUrl);
            UnityEngine.PlayerPrefs.Save();
        }
    }
    internal static string DoThuCardUrl
    {
        get
        {
            return doThuCardUrl;
        }
        set
        {
            doThuCardUrl = value;
            UnityEngine.PlayerPrefs.SetString(PreferenceKeys.UrlDothu1Key, doThuCardUrl);
            UnityEngine.PlayerPrefs.Save();
        }
    }
    internal static string DoThuItemUrl
    {
        get
        {
            return doThuItemUrl;
        }
        set
        {
            doThuItemUrl = value;
            UnityEngine.PlayerPrefs.SetString(PreferenceKeys.UrlDothu2Key, doThuItemUrl);
            UnityEngine.PlayerPrefs.Save();
        }
    }
    internal static string VuaBaiIntroUrl
    {
        get
        {
            return vuaBaiIntroUrl;
        }
        set
        {
            vuaBaiIntroUrl = value;
            UnityEngine.PlayerPrefs.SetString(PreferenceKeys.UrlGtVuaBaiKey, vuaBaiIntroUrl);
            UnityEngine.PlayerPrefs.Save();
        }
    }
    internal static string HuIntroUrl
    {
        get
        {
            return huIntroUrl;
        }
        set
        {
            huIntroUrl = value;
            UnityEngine.PlayerPrefs.SetString(PreferenceKeys.UrlGtHuKey, huIntroUrl);
            UnityEngine.PlayerPrefs.Save();
        }
    }


    internal static string GroupUrl
    {
        get
        {
            return groupUrl;
        }
        set
        {
            groupUrl = value;
            UnityEngine.PlayerPrefs.SetString(PreferenceKeys.UrlGroupKey, groupUrl);
            UnityEngine.PlayerPrefs.Save();
        }
    }


    internal static string FanpageUrl
    {
        get
        {
            return fanpageUrl;
        }
        set
        {
            fanpageUrl = value;
            UnityEngine.PlayerPrefs.SetString(PreferenceKeys.UrlFanpageKey, fanpageUrl);
            UnityEngine.PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Reads each key without a default, so a missing key yields an empty string. Each value goes
    /// back through its setter, which writes it again and calls Save. One call therefore performs
    /// eight saves, and afterwards every key is present, even those that were missing before.
    /// </summary>
    internal static void LoadCachedUrls()
    {
        RegisterUrl = UnityEngine.PlayerPrefs.GetString(PreferenceKeys.UrlDisRegisterKey);
        UpdateInfoUrl = UnityEngine.PlayerPrefs.GetString(PreferenceKeys.UrlDisGetUpdateInfoKey);
        DoThuCardUrl = UnityEngine.PlayerPrefs.GetString(PreferenceKeys.UrlDothu1Key);
        DoThuItemUrl = UnityEngine.PlayerPrefs.GetString(PreferenceKeys.UrlDothu2Key);
        VuaBaiIntroUrl = UnityEngine.PlayerPrefs.GetString(PreferenceKeys.UrlGtVuaBaiKey);
        HuIntroUrl = UnityEngine.PlayerPrefs.GetString(PreferenceKeys.UrlGtHuKey);
        GroupUrl = UnityEngine.PlayerPrefs.GetString(PreferenceKeys.UrlGroupKey);
        FanpageUrl = UnityEngine.PlayerPrefs.GetString(PreferenceKeys.UrlFanpageKey);
    }
}

/// <summary>
/// The flags are 0 until LoadToggles runs, so every getter returns false before then.
/// </summary>
public class ToggleSettings
{
    private static int soundFlag;

    private static int vibrateFlag;

    private static int inviteFlag;

    internal static bool SoundEnabled
    {
        get
        {
            // Only exactly 1 counts as on; any other stored integer, such as 2, reads as false.
            return soundFlag == 1;
        }
        set
        {
            soundFlag = value ? 1 : 0;
            UnityEngine.PlayerPrefs.SetInt(PreferenceKeys.IsSoundKey, soundFlag);
            UnityEngine.PlayerPrefs.Save();
        }
    }

    internal static bool VibrateEnabled
    {
        get
        {
            return vibrateFlag == 1;
        }
        set
        {
            vibrateFlag = value ? 1 : 0;
            UnityEngine.PlayerPrefs.SetInt(PreferenceKeys.IsVibrateKey, vibrateFlag);
            UnityEngine.PlayerPrefs.Save();
        }
    }

    internal static bool InviteEnabled
    {
        get
        {
            return inviteFlag == 1;
        }
        set
        {
            inviteFlag = value ? 1 : 0;
            UnityEngine.PlayerPrefs.SetInt(PreferenceKeys.IsInviteKey, inviteFlag);
            UnityEngine.PlayerPrefs.Save();
        }
    }

    internal static void LoadToggles()
    {
        // A stored 0 stays off. Any other value but 1 also becomes off, and the setter then
        // rewrites it as 0. Because the setters save, a first run writes the default 1 for all
        // three keys.
        SoundEnabled = (UnityEngine.PlayerPrefs.GetInt(PreferenceKeys.IsSoundKey, 1) == 1);
        VibrateEnabled = (UnityEngine.PlayerPrefs.GetInt(PreferenceKeys.IsVibrateKey, 1) == 1);
        InviteEnabled = (UnityEngine.PlayerPrefs.GetInt(PreferenceKeys.IsInviteKey, 1) == 1);
    }
}
/// <summary>
/// These values start at 0 or as empty lists on each launch, and nothing here writes them to
/// PlayerPrefs.
/// </summary>
public class PlayerState
{
    internal static int vipMinSafe = 0;
    internal static int vipMin = 0;
    internal static System.Collections.Generic.List<long>
        safeValues = new System.Collections.Generic.List<long>();
    internal static System.Collections.Generic.List<int>
        safeFees = new System.Collections.Generic.List<int>();
}

public class EmoteNames
{
    public EmoteNames() { }
    internal static string[] effectNames = new string[]
    {
        "ef_u", "ef_nhat", "ef_nhi", "ef_ba", "ef_bet", "ef_mom", "ef_den_lang"
    };
    internal static string orangeTheme = "orange";
    internal static string whiteTheme = "white";
    internal static string BoomEmote = "Boom";
    internal static string BeerEmote = "Beer";
    internal static string TomatoEmote = "Tomato";
    internal static string HandshakeEmote = "Handshake";
    internal static string FlowerEmote = "Flower";
    internal static string KissEmote = "Kiss";
    internal static string WaterEmote = "Water";
}
