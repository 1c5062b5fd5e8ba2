/// <summary>
/// Messages sent through EventHub and to the controllers.
/// </summary>
public enum AppMessage
{
    LangChanged,
    Ping
}
