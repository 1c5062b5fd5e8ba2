/*
 * Controller for the jackpot history view that adds nothing to the base controller's start-up.
 */
using UnityEngine;
using Us.Mobile.CoreBase.Controller;
using Interface;

public class JackpotHistoryController : BaseAppController
{
    public JackpotHistoryController(IView view) : base(view)
    {
        
    }

    public override void StartController()
    {
        base.StartController();
    }
}
