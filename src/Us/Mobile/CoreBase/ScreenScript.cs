using System.Collections;
using UnityEngine;
using Us.Mobile.CoreBase.Controller;

namespace Us.Mobile.CoreBase
{
    /// <summary>
    /// The base of every screen's view script. Awake creates the screen's controller; Start runs
    /// the view's start-up and then starts the controller, unless the view starts it itself by the
    /// end of its first frame (the game tables do). Updates from the controller reach the view's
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
            InitGameScriptInStart();
            StartCoroutine(StartControllerUnlessStarted());
        }

        private IEnumerator StartControllerUnlessStarted()
        {
            yield return new WaitForEndOfFrame();
            yield return null;
            BaseAppController controller = Controller as BaseAppController;
            if (controller != null && !controller.IsStarted)
            {
                Controller.StartController();
            }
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
