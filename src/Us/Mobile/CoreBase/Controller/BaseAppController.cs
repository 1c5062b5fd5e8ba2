namespace Us.Mobile.CoreBase.Controller
{
    /// <summary>
    /// The base of every screen's controller. Actions from the view reach the controller's
    /// [HandleUIEvent] method of the same name; View sends updates back.
    /// </summary>
    public class BaseAppController : global::Interface.IController
    {
        protected global::Interface.IView View { get; private set; }

        public BaseAppController(global::Interface.IView view)
        {
            View = view;
        }

        public virtual void StartController()
        {
        }

        public virtual void StopController()
        {
        }

        public void OnHandleUIEvent(string name, params object[] args)
        {
            HandlerDispatch.Invoke(this, name, m =>
            {
                var tag = (HandleUIEventAttribute)System.Attribute.GetCustomAttribute(m, typeof(HandleUIEventAttribute));
                return tag != null && tag.EventType == HandlerType.EVN_VIEW_HANDLER;
            }, args);
        }

        protected virtual void HandleAppMessage(AppMessage key, object value)
        {
        }

        protected virtual void HandleNetworkMessage(AppMessage type, object msg)
        {
        }
    }
}
