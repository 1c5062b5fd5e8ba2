/// <summary>
/// Holds internal string constants that name lobby and in-game objects such as bet, game, chat,
/// emotion, rank and mail items, cards, players, chips and history entries. Most values equal their
/// member names. A few differ in case or use underscores, so code that compares object names must
/// use the value, not the member name.
/// </summary>
public class GameObjectNames{

	#region Lobby
	internal const string ItemBet="ItemBet";
	internal const string ItemGame="ItemGame";
	/// <summary>
	/// The value is all lowercase ("card"), unlike the member name Card, so exact-match comparisons
	/// must use the lowercase form.
	/// </summary>
	internal const string Card="card";
	internal const string ButtonChatText="ButtonChatText";
	internal const string ItemEmotion="ItemEmotion";
	internal const string Player="Player";
	internal const string PlayerMauBinh="PlayerMauBinh";
	internal const string PlayerTaLa="PlayerTaLa";
	internal const string PlayerPoker="PlayerPoker";
	internal const string Chip = "Chip";
	/// <summary>
	/// From here to ItemLichSuXd, the values use underscores and different word order from the
	/// member names.
	/// </summary>
	internal const string TextLichSuMiniDice="Text_LichSu_MiniDice";
	internal const string ImgLichSu="Img_Lich_Su";
	internal const string ImageLichSuXocDia="Image_LichSu_XocDia";
	internal const string ItemLichSuXd="Item_Lich_Su_XD";

	internal const string ItemReceiveGold="ItemReceiveGold";
	internal const string ItemAvata="ItemAvata";
	internal const string ItemDoThu="ItemDoThu";
	internal const string ItemValueGold="ItemValueGold";
	internal const string ItemSafeGold="ItemSafeGold";

	internal const string ItemRank="ItemRank";
	internal const string ItemMail="ItemMail";
	internal const string ItemInvite="ItemInvite";
	internal const string ItemJackpot="ItemJackpot";
	internal const string ItemNapThe="ItemNapThe";
	internal const string BulletTank="BulletTank";
	internal const string Rocket="Rocket";
	internal const string ChipPoker="ChipPoker";

	internal const string ItemRankTX="ItemRankTX";
	internal const string ItemHisTX="ItemHisTX";
	/// <summary>
	/// "Item_His_TX" is a different string from ItemHisTX's "ItemHisTX", so the two constants are
	/// not interchangeable.
	/// </summary>
	internal const string ItemHistoryTx="Item_His_TX";



	#endregion

}


/// <summary>
/// Screen identifiers as lowercase, mostly snake_case strings. Login, Lobby and Room hold the same
/// text as the scene-name literals used by BaseAppScript, which repeats those literals instead of
/// referring to these constants, so renaming here does not change it.
/// </summary>
public class ScreenNames{

	#region Lobby


	internal const string Login="login";
	internal const string Lobby="lobby";
	internal const string Room="room";
	internal const string Register="register";
	internal const string Setting="setting";
	internal const string SelectTypePlay="select_type_play";
	internal const string Gopy="gopy";
	internal const string Mail="mail";
	internal const string InfoPlayer="info_player";
	internal const string Banh="banh";
	internal const string InviteFriend="invite_friend";
	internal const string Vuabai="vuabai";
	internal const string Caothu="caothu";
	internal const string Chat="chat";
	internal const string Dothu="dothu";
	internal const string Poaymoenoto="poaymoenoto";
	internal const string CreateTable="create_table";
	internal const string ReadMail="read_mail";
	internal const string HistoryHu="history_hu";
	internal const string ChangeBet="change_bet";
	internal const string RuleHelp="rule_help";
	internal const string HuHelp="hu_help";
	internal const string NotiNews="noti_news";
	internal const string Tlmn="tlmn";
	internal const string MiniDice="mini_dice";
	internal const string Xocdia="xocdia";
	internal const string Sam="sam";
	internal const string Maubinh="maubinh";
	internal const string Tala="tala";
	internal const string Poker="poker";
	internal const string Lieng="lieng";
	internal const string Xito="xito";
	internal const string Taixiu="taixiu";
	#endregion
}
