// The start: it does the engine's part. It builds the boot scene, registers which view script
// each scene holds, loads the login screen and runs the frame loop, reading the device's typed
// commands from standard input.
//   dotnet run --project start [-- --config URL] [--tracking URL]
// The config address can also come from GAME_CONFIG_URL, the tracking server's from
// GAME_TRACKING_URL.
using System;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Boot(Setting(args, "--config", "GAME_CONFIG_URL", "http://127.0.0.1:8088/config_links.json"),
			Setting(args, "--tracking", "GAME_TRACKING_URL", "http://127.0.0.1:3000"));
		Device.Run(Console.In);
	}

	private static string Setting(string[] args, string flag, string variable, string fallback)
	{
		int i = Array.IndexOf(args, flag);
		if (i >= 0 && i + 1 < args.Length) return args[i + 1];
		return Environment.GetEnvironmentVariable(variable) is string v && v.Length > 0 ? v : fallback;
	}

	/// <summary>
	/// Points the game at the config server and the tracking server, builds the boot scene and asks
	/// for the login scene.
	/// </summary>
	public static void Boot(string configUrl, string trackingUrl)
	{
		var origin = new Uri(configUrl).GetLeftPart(UriPartial.Authority);
		ServerConfig.configLinksUrl = configUrl;
		ServerConfig.cdnBaseUrl = origin + "/unity/";
		ServerConfig.avatarBaseUrl = origin + "/avatar/";
		ServerConfig.trackingUrl = trackingUrl;
		RegisterScenes();
		// Awake runs as each object is made and Start in the same order at the first frame: GameControl
		// starts the tracking socket before SocketIOController's Start listens on it. The in-app
		// purchase listener (MuaHang) serves the shop and the news popups, so it lives here too.
		foreach (Type type in new[] { typeof(PopupAndLoadingScript), typeof(SoundControl), typeof(GameControl), typeof(SocketIOController), typeof(CompleteProject.MuaHang) })
			Engine.AddSceneComponent(new GameObject(type.Name), type);
		new GameObject("Camera").AddComponent<Camera>();
		// Through the game's own loader, as every later screen; it reports each scene to the tracking
		// socket.
		LoadAssetBundle.LoadScene("login", "login");
	}

	private static void RegisterScenes()
	{
		var table = new (string, Type)[]
		{
			("login", typeof(LoginViewScript)), ("register", typeof(RegisterViewScript)), ("lobby", typeof(LobbyViewScript)),
			("room", typeof(RoomViewScripts)), ("setting", typeof(SettingViewScript)), ("mail", typeof(MailViewScript)),
			("read_mail", typeof(ReadMailViewScript)), ("info_player", typeof(InfoPlayerViewScript)), ("banh", typeof(BanhViewScript)),
			("invite_friend", typeof(InviteFriendViewScript)), ("vuabai", typeof(VuaBaiViewScript)), ("caothu", typeof(CaoThuViewScript)),
			("chat", typeof(ChatViewScript)), ("dothu", typeof(DoThuViewScript)), ("poaymoenoto", typeof(PoaymoenotoViewScript)),
			("create_table", typeof(CreateTableViewScript)), ("history_hu", typeof(HistoryHuViewScript)), ("change_bet", typeof(PanelChangeBetViewScript)),
			("gopy", typeof(GopYViewScript)), ("noti_news", typeof(NotiNewsViewScript)), ("select_type_play", typeof(PanelSelectTypePlay)),
			("hu_help", typeof(PanelHelpHu)), ("rule_help", null), ("taixiu", typeof(TaiXiuViewScript)),
			("xito", typeof(XiToView)), ("maubinh", typeof(MauBinhViewScript)), ("tlmn", typeof(TLMNViewScript)), ("tala", typeof(TaLaView)),
			("poker", typeof(PokerView)), ("lieng", typeof(LiengView)), ("sam", typeof(SamView)), ("xocdia", typeof(XocDiaView)),
			("mini_dice", typeof(MiniDiceViewScript)),
		};
		// A scene comes from its bundle as blank as a prefab: its root holds whatever component is
		// asked of it (a popup's UIPopUp). Some scenes hold a script no view refers to: the chat
		// history panel, and the pot of the poker-style tables. Where the code keeps arrays of a
		// scene's list length, the scene's lists are that long: the betting doors of Xoc Dia and
		// Mini Dice, and the leaderboards' tabs, one for each list of hosts. The caothu list's
		// content, which its scroll view clears, is the object the rows go under. The poker table's
		// strength bar ranges over the meter's levels and recolours itself on a change.
		var parts = new System.Collections.Generic.Dictionary<string, Type>
		{
			{ "chat", typeof(HistoryMessage) }, { "poker", typeof(BetChipInTable) }, { "xito", typeof(BetChipInTable) }, { "lieng", typeof(BetChipInTable) },
		};
		var listLengths = new System.Collections.Generic.Dictionary<string, int> { { "xocdia", 6 }, { "mini_dice", 8 }, { "vuabai", 5 }, { "caothu", 5 } };
		var oneObject = new System.Collections.Generic.Dictionary<string, string[]> { { "caothu", new[] { "content", "tfParent" } } };
		foreach (var (scene, view) in table)
			UnityEngine.SceneManagement.SceneManager.RegisterScene(scene, () =>
			{
				var root = Engine.NewPrefab(scene);
				if (view != null && listLengths.TryGetValue(scene, out int length)) Engine.AddSceneComponent(root, view, length, oneObject.TryGetValue(scene, out string[] same) ? same : new string[0]);
				else if (view != null) Engine.AddSceneComponent(root, view);
				if (scene == "poker")
				{
					HandStrength meter = root.GetComponentInChildren<HandStrength>(true);
					var bar = meter.GetComponentInChildren<UnityEngine.UI.Slider>(true);
					bar.maxValue = 8;
					bar.onValueChanged.AddListener(value => meter.UpdateStrengthSprite());
				}
				if (parts.TryGetValue(scene, out Type part))
				{
					var holder = Engine.NewPrefab(part.Name);
					holder.transform.SetParent(root.transform, false);
					Engine.AddSceneComponent(holder, part);
				}
			});
	}
}
