namespace Interface
{
    /// <summary>
    /// A screen's view script. The controller sends it updates by the name of the view's
    /// [HandleUpdateEvent] method.
    /// </summary>
    public interface IView
    {
        void OnUpdateView(string name, params object[] args);
    }
}
