/*
 * A popup controller that only passes its view to the UI controller base.
 */
using UnityEngine;

namespace Us.Mobile.CoreBase.Controller
{
    public class PopupController : UIController
    {
        public PopupController(Interface.IView view) : base(view)
        {
        }
    }
}
