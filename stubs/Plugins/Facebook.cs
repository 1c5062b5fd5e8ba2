// Stand-in for the Facebook SDK (a sign-in service, not rebuilt): it initialises at once, and a
// sign-in or a share ends with an error, as there is no Facebook on this machine.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
	}
	public interface ILoginResult : IResult { }
	public interface IShareResult : IResult { string PostId { get; } }

	internal class Unavailable : ILoginResult, IShareResult
	{
		public string Error => "Facebook is not available on this device";
		public bool Cancelled => false;
		public string PostId => null;
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; set; }
		public string TokenString { get; private set; }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn => false;

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			onInitComplete?.Invoke();
		}
		public static void Init(string appId, string clientToken = null, bool cookie = true, bool logging = true, bool status = true, bool xfbml = false,
			bool frictionlessRequests = true, string authResponse = null, string javascriptSDKLocale = "en_US", HideUnityDelegate onHideUnity = null, InitDelegate onInitComplete = null)
		{
			Init(onInitComplete, onHideUnity, authResponse);
		}
		public static void ActivateApp() { }
		public static void LogOut() { }
		/// <summary>
		/// The callback runs at once with a result whose Error is set, so no sign-in ever succeeds.
		/// The real SDK opens its sign-in dialog first and answers later.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) => callback?.Invoke(new Unavailable());
		public static void ShareLink(Uri contentURL, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null) =>
			callback?.Invoke(new Unavailable());
	}
}
