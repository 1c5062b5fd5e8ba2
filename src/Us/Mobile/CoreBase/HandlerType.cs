namespace Us.Mobile.CoreBase
{
    /// <summary>
    /// Which dispatch a handler attribute belongs to: actions from the view, or updates to it.
    /// </summary>
    public enum HandlerType
    {
        EVN_VIEW_HANDLER,
        EVN_UPDATEUI_HANDLER
    }
}
