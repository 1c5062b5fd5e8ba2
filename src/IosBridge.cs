/*
 * Static wrappers that call native functions linked into the iOS app through the __Internal
 * P/Invoke import: one passes a title and description, the other quits the app.
 */
using System.Runtime.InteropServices;

public class IosBridge
{
    #region IAdapterUrlHandler
	[DllImport ("__Internal")]
	private static extern void _SendSoMoSo (string title, string description);
    public static void SendToNative(string title, string description)
    {
        _SendSoMoSo(title, description);
    }

	// Quit app method
	[DllImport ("__Internal")]
	private static extern void _QuitApp ();
    public static void Quit()
    {
        _QuitApp();
    }
    #endregion
}
