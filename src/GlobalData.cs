/*
 * Collects shared keys, message codes and server limits. PreferenceKeys builds each key as a base
 * name plus "_" and Application.productName, so builds with different product names get separate
 * keys. All fields except the consts are plain or readonly statics and are initialized in
 * declaration order the first time their class is used.
 */
using UnityEngine;

public class ListKeys{

	/// <summary>
	/// Declared static but not readonly, so any code in the assembly can reassign the key at
	/// runtime.
	/// </summary>
	internal static string ListIdKey ="LIST_ID_THUHT_DADOC";

}

public class HotMailKeys{
	/// <summary>
	/// Also a mutable static, like ListIdKey.
	/// </summary>
	internal static string NumberHotMail ="NUMBER_HOT_MAIL";
}
/// <summary>
/// Each code's value equals the number in its name. The groups are not in numeric order, because
/// 8014, 8015 and 8020–8024 come after 9006, so search by value rather than by position.
/// </summary>
public class MessageCodes{
	internal const int Code1001=1001;
	internal const int Code1003=1003;
	internal const int Code1004=1004;
	internal const int Code1005=1005;
	internal const int Code1006=1006;
	internal const int Code1007=1007;
	internal const int Code1008=1008;
	internal const int Code1112=1112;

	internal const int Code8002=8002;
	internal const int Code8003=8003;
	internal const int Code8004=8004;
	internal const int Code8005=8005;
	internal const int Code8006=8006;
	internal const int Code8007=8007;
	internal const int Code8008=8008;
	internal const int Code8009=8009;
	internal const int Code8010=8010;
	internal const int Code8011=8011;
	internal const int Code8012=8012;
	internal const int Code8013=8013;
	internal const int Code8027=8027;
	internal const int Code8031=8031;

	internal const int Code8801=8801;
	internal const int Code8802=8802;

	internal const int Code9006=9006;

	internal const int Code8020=8020;
	internal const int Code8021=8021;
	internal const int Code8022=8022;
	internal const int Code8023=8023;
	internal const int Code8024=8024;

	internal const int Code8014=8014;
	internal const int Code8015=8015;

}


public class PreferenceKeys{
	
	/// <summary>
	/// Must stay first: static initializers run in textual order, so a key declared above this line
	/// would read it while it is still null and lose the suffix. With a product name "X",
	/// FacebookIdKey becomes "FacebookId_X".
	/// </summary>
	internal static string ProductSuffix="_"+Application.productName;
	internal static string FacebookIdKey="FacebookId"+ProductSuffix;
	
	/*key url*/
	internal static string UrlDisRegisterKey="url_dis_register"+ProductSuffix;
	internal static string UrlDisGetUpdateInfoKey="url_dis_get_update_info"+ProductSuffix;
	internal static string UrlDothu1Key="url_dothu_1"+ProductSuffix;
	internal static string UrlDothu2Key="url_dothu_2"+ProductSuffix;
	internal static string UrlGtVuaBaiKey="url_gt_vua_bai"+ProductSuffix;
	internal static string UrlGtHuKey="url_gt_hu"+ProductSuffix;
	internal static string UrlGroupKey="url_group"+ProductSuffix;
	internal static string UrlFanpageKey="url_fanpage"+ProductSuffix;
	
	/*key thiet lap*/
	internal static string IsSoundKey="isSound"+ProductSuffix;
	internal static string IsVibrateKey="isVibrate"+ProductSuffix;
	internal static string IsInviteKey="isInvite"+ProductSuffix;
	
	
	/*key session*/
	internal static string UnameKey="uname"+ProductSuffix;
	internal static string DispNameKey="disp_name"+ProductSuffix;
	internal static string UserIdKey="user_id"+ProductSuffix;
	internal static string SessionKey="session"+ProductSuffix;
	internal static string PasswordKey="password"+ProductSuffix;
	internal static string AvatarUrlKey="avatar_url"+ProductSuffix;
	internal static string MarkidKey="markid"+ProductSuffix;
	internal static string CashGoldKey="cash_gold"+ProductSuffix;
	internal static string CashSilverKey="cash_silver"+ProductSuffix;
	internal static string UserLqKey="user_lq"+ProductSuffix;
	internal static string LevelKey="level"+ProductSuffix;
	internal static string LevelPercentKey="level_percent"+ProductSuffix;
	internal static string LevelNameKey="level_name"+ProductSuffix;
	/// <summary>
	/// Produces "facebook_id_" plus the suffix, a different key from FacebookIdKey's "FacebookId_"
	/// plus the suffix. The two do not share a stored value.
	/// </summary>
	internal static string FacebookIdSnakeKey ="facebook_id"+ProductSuffix;
	internal static string IsFirstTimeLoginFacebookKey ="is_first_time_login_facebook"+ProductSuffix;
	internal static string DisIdKey ="dis_id"+ProductSuffix;
	
	internal static string CurrentGameIdKey = "CurrentGameId"+ProductSuffix;
	internal static string DefaultipKey="defaultip"+ProductSuffix;
	internal static string HotlineKey="hotline"+ProductSuffix;
	internal static string ListGameKey="listGame"+ProductSuffix;
	internal static string IplistKey="iplist"+ProductSuffix;
	internal static string LipKey="Lip"+ProductSuffix;
	
	internal static string IsLoadedConfigKey = "isLoadedConfig"+ProductSuffix;
	internal static string ConfigKey = "config"+ProductSuffix;
	internal static string TypePlayGameTlmnKey = "type_play_game_tlmn"+ProductSuffix;
	internal static string TypePlayGameSamKey = "type_play_game_sam"+ProductSuffix;
	internal static string LangDeviceKey = "lang_device"+ProductSuffix;
}

public class ServerConfig2{

	public static readonly string ServerName="ServerCOD";
	public static readonly int LargeLimit=10000;
	public static readonly int SmallLimit=5000;
	/// <summary>
	/// Evaluates to 5.
	/// </summary>
	public static readonly int RetryCount=1+4;

}
