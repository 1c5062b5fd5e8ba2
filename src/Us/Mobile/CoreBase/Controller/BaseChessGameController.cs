/*
 * Adds a table-state enum to the game controller. NONE and EMPTY are negative, and INIT, PLAY and
 * END run from 0 to 2.
 */
using UnityEngine;

namespace Us.Mobile.CoreBase.Controller
{
	public class BaseChessGameController : BaseGameController
	{
		public BaseChessGameController(Interface.IView view) : base(view)
		{
		}

		public enum TableState : int {
			NONE = -2,
			EMPTY = -1,
			INIT = 0,
			PLAY = 1,
			END = 2,
		}
	}
}
