namespace Interface
{
    /// <summary>
    /// A screen's controller. The view sends it user actions by the name of the controller's
    /// [HandleUIEvent] method.
    /// </summary>
    public interface IController
    {
        void OnHandleUIEvent(string name, params object[] args);
        void StartController();
        void StopController();
    }
}
