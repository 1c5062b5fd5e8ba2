/*
 * Shows one selectable avatar. SetAvatar reuses a texture cached in GameConfig.avatarTextures or
 * starts a WWW download, and Update polls that download each frame. A finished download is cropped
 * to a circle and cached at id - 1, so ids start at 1. A click sends a changea request with the
 * current id and records it as the selected avatar.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Us.Mobile.CoreBase;

public class ItemAvata : MonoBehaviour
{
    [SerializeField]
    RawImage raw_avata;

    WWW wwwAvata;
    int _id;
    private void Update()
    {
        if (wwwAvata != null)
        {
            // On error the download is dropped and a default sprite is shown. Nothing is cached,
            // so the next SetAvatar with this id downloads again.
            if (!string.IsNullOrEmpty(wwwAvata.error))
            {
                Logger.LogMessage(wwwAvata.error, null);
                wwwAvata.Dispose();
                wwwAvata = null;
                LoadAssetBundle.LoadSpriteToImage(raw_avata, "ui", "avata_normal_in_game");
                return;
            }
            if (wwwAvata.isDone)
            {
                Texture2D tx = GameControl.instance.MakeCircularTexture(wwwAvata.texture, 180, 180, 90, 90, 90);
                GameConfig.avatarTextures[_id - 1] = tx;
                raw_avata.texture = tx;
                wwwAvata.Dispose();
                wwwAvata = null;
            }
        }
    }
    public void SetAvatar(int id)
    {
        _id = id;
        // A pending download is disposed first so that an earlier, slower request cannot replace
        // the new avatar.
        if (wwwAvata != null)
        {
            wwwAvata.Dispose();
            wwwAvata = null;
        }
        if(GameConfig.avatarTextures[id - 1] != null)
        {
            raw_avata.texture = GameConfig.avatarTextures[id - 1];
            return;
        }
        wwwAvata = new WWW(UrlBuilder.GetAvatarUrl(id + ""));
    }
    public void OnClickChangeAvata()
    {
        InfoPlayerViewScript.instance.Id_Avata_Select = _id;
        JObject jObject = new JObject();
        jObject["evt"] = "changea";
        jObject["A"] = _id;
        GameControl.instance.cubeia.SendServiceTransport(jObject);
    }
}
