namespace Us.Mobile.CoreBase.Controller
{
    /// <summary>
    /// A controller for a screen that only shows and hides panels.
    /// </summary>
    public class UIController : BaseAppController
    {
        public UIController(global::Interface.IView view) : base(view)
        {
        }
    }
}
