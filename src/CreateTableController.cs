/*
 * Turns a create-table request from the view into a Cubeia Firebase CreateTableRequestPacket,
 * sends it through GameControl.instance.cubeia, and then records the player count in
 * GameConfig.maxPlayers. The request carries a stake and a player count.
 */
using UnityEngine;
using UnityEngine.UI;
using Us.Mobile.CoreBase.Controller;

public class CreateTableController : Us.Mobile.CoreBase.Controller.BaseAppController
{
    public CreateTableController(Interface.IView view) : base(view)
    {

    }

    public override void StartController()
    {
        base.StartController();
    }
    #region HandleEvent
    [HandleUIEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_VIEW_HANDLER)]
    private void OnCreateTable(params object[] param)
    {
        int betAG = (int)param[0];
        int playerCount = (int)param[1];

        // The game id is parsed from CurrentGameId, so a non-numeric value throws before anything is
        // sent.
        int gameId = int.Parse(GameBootstrap.PrefsStore.CurrentGameId);

        var packet = new com.cubeia.firebase.io.protocol.CreateTableRequestPacket();
        packet.gameid = gameId;
        // The player count is narrowed to a byte for seats and is also sent in full as the Player
        // parameter.
        packet.seats = (byte)playerCount;
        packet.seq = 1;
        packet.parameters.Clear();
        // Integer parameters are encoded with UrlBuilder.IntToBytes and typed 1, while the Name
        // text is encoded with ConvertStringToBytes and typed 0. AG is ten times the stake, so a
        // stake of 1000 sends Mark 1000 and AG 10000.
        packet.parameters.Add(new com.cubeia.firebase.io.protocol.Param("gameId", (byte)1, UrlBuilder.IntToBytes(gameId)));
        packet.parameters.Add(new com.cubeia.firebase.io.protocol.Param("Name", (byte)0, UrlBuilder.ConvertStringToBytes("zo zo")));
        packet.parameters.Add(new com.cubeia.firebase.io.protocol.Param("Mark", (byte)1, UrlBuilder.IntToBytes(betAG)));
        packet.parameters.Add(new com.cubeia.firebase.io.protocol.Param("AG", (byte)1, UrlBuilder.IntToBytes(10 * betAG)));
        packet.parameters.Add(new com.cubeia.firebase.io.protocol.Param("Vip", (byte)1, UrlBuilder.IntToBytes(0)));
        packet.parameters.Add(new com.cubeia.firebase.io.protocol.Param("Player", (byte)1, UrlBuilder.IntToBytes(playerCount)));

        GameControl.instance.cubeia.SendPacket(packet);

        // maxPlayers is set right after the send, without waiting for any reply.
        GameConfig.maxPlayers = playerCount;
    }
    #endregion
}
