using UnityEngine;

namespace Us.Mobile.CoreBase
{
    /// <summary>
    /// The base of every screen's view script. Awake creates the screen's controller; Start starts
    /// it, so that its listeners are set before the view's start-up sends anything (the game tables
    /// start it once more when their scene is ready). Updates from the controller reach the view's
    /// [HandleUpdateEvent] method of the same name.
    /// </summary>
    public abstract class ScreenScript : MonoBehaviour, global::Interface.IView
    {
        protected global::Interface.IController Controller { get; private set; }

        protected virtual global::Interface.IController CreateController()
        {
            return null;
        }

        protected virtual void InitGameScriptInAwake()
        {
        }

        protected virtual void InitGameScriptInStart()
        {
        }

        private void Awake()
        {
            Controller = CreateController();
            InitGameScriptInAwake();
        }

        private void Start()
        {
            if (Controller != null)
            {
                Controller.StartController();
            }
            InitGameScriptInStart();
        }

        public void OnUpdateView(string name, params object[] args)
        {
            HandlerDispatch.Invoke(this, name, m =>
            {
                var tag = (HandleUpdateEventAttribute)System.Attribute.GetCustomAttribute(m, typeof(HandleUpdateEventAttribute));
                return tag != null && tag.EventType == HandlerType.EVN_UPDATEUI_HANDLER;
            }, args);
        }
    }
}
