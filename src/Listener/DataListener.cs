using System.Collections;

namespace Listener
{
    /// <summary>
    /// Handles one packet from the game socket; GameControl runs it as a coroutine.
    /// </summary>
    public delegate IEnumerator DataListener(Styx.ProtocolObject packet);

    public delegate IEnumerator HandleResponse(Styx.ProtocolObject packet);

    /// <summary>
    /// Receives a downloaded texture.
    /// </summary>
    public delegate void ObServer(UnityEngine.Texture2D texture);
}
