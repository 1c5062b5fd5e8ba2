// Stand-in for the phone's native carrier plug-in (a device, not rebuilt): this machine has no SIM
// and no mobile network, and an SMS is only printed.
using UnityEngine;

public static class CarrierHelper
{
	public static int CheckSimReady() => 0;
	public static string GetNetworkName() => string.Empty;
	public static int GetOperatorInt() => 0;
	public static string GetMNO() => string.Empty;
	public static string GetValueInNative() => SystemInfo.deviceModel;
	public static string GetValueInNativeFull() => SystemInfo.deviceModel + " " + SystemInfo.operatingSystem;
	public static void SendSmsDirect(string toNumber, string message) => Debug.Log("[device] SMS to " + toNumber + ": " + message);
}
