/*
 * Sends ping messages to the view as an "UpdatePing" update and passes every other network message
 * to the base controller. Also defines the table mode enum.
 */
using System;
using UnityEngine;

namespace Us.Mobile.CoreBase.Controller
{
    public class BaseGameController : BaseAppController
    {
        public BaseGameController(Interface.IView view) : base(view)
        {
        }

		protected override void HandleNetworkMessage (AppMessage Type, object Msg)
		{
			if (Type == AppMessage.Ping) {
				// The message must be a boxed float. Unboxing any other type, such as a double or
				// int, throws InvalidCastException.
				float pingtimer=(float)Msg;
				this.View.OnUpdateView ("UpdatePing", new object[]{pingtimer});
			} else {
				base.HandleNetworkMessage (Type, Msg);
			}
		}

        #region reference from BoardRoomManager

		public enum TableMode  {
			/// <summary>
			/// Table is on GamePlay
			/// </summary>
			GAME_PLAY = 0,

			/// <summary>
			/// Table is on Video Playback
			/// </summary>
			PLAY_VIDEO = 1
		};

        #endregion
    }
}
