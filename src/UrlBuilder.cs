using System;
using System.Text;

/// <summary>
/// The bytes sent in packets, and the addresses of avatar pictures.
/// </summary>
public static class UrlBuilder
{
    /// <summary>
    /// The avatar set's build, from the config; it changes the address when the pictures change.
    /// </summary>
    public static string avatarBuild = string.Empty;

    public static byte[] ConvertStringToBytes(string text)
    {
        return Encoding.UTF8.GetBytes(text);
    }

    /// <summary>
    /// Four bytes, the most significant first.
    /// </summary>
    public static byte[] IntToBytes(int value)
    {
        return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
    }

    /// <summary>
    /// The picture of stock avatar number id.
    /// </summary>
    public static string GetAvatarUrl(string id)
    {
        return ServerConfig.avatarBaseUrl + id + ".png?v=" + avatarBuild;
    }

    /// <summary>
    /// A player's own picture: a link as it is, or the Facebook picture of a Facebook id.
    /// </summary>
    public static string GetImageUrl(string link)
    {
        if (link.StartsWith("http", StringComparison.OrdinalIgnoreCase))
        {
            return link;
        }
        return "https://graph.facebook.com/" + link + "/picture?type=normal";
    }
}
