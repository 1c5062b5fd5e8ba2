/*
 * One row of jackpot history from a MetricsSnapshot: user name, unit and win amounts, time and
 * avatar. JackpotData must be set before ShowJackpot. The avatar comes from the
 * GameConfig.avatarTextures cache or from a download. The enumerator coroutine waits on that
 * download, crops the result to a circle and caches it at id - 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class ItemHistoryJackpotUI : MonoBehaviour
{
    [SerializeField]
    Text txt_tk;

    [SerializeField]
    Text txt_mc;

    [SerializeField]
    Text txt_thang;

    [SerializeField]
    Text txt_tg;

    [SerializeField]
    RawImage raw_avata;

    WWW wwwAvata;

    public MetricsSnapshot JackpotData { get; set; }
    public void ShowJackpot()
    {
        this.txt_tk.text = JackpotData.UserName;
        this.txt_mc.text = MoneyFormatter.FormatShortSpaced(JackpotData.MarkUnit);
        this.txt_thang.text = MoneyFormatter.FormatShortSpaced(JackpotData.MarkWin);
        this.txt_tg.text = JackpotData.Time;
        int id = JackpotData.Avatar;
        // Avatar 0 is replaced by a random id, which is written back so the row keeps the same
        // avatar on later calls. The int overload of Range excludes its upper bound, giving 1 to
        // avatarCount - 1.
        if (id == 0)
        {
            id = UnityEngine.Random.Range(1, GameConfig.avatarCount);
            JackpotData.Avatar = id;
        }
        if (GameConfig.avatarTextures[id - 1] != null)
        {
            raw_avata.texture = GameConfig.avatarTextures[id - 1];
            return;
        }
        wwwAvata = new WWW(UrlBuilder.GetAvatarUrl(id + ""));
        StartCoroutine(enumerator(id));

    }
    IEnumerator enumerator(int idx)
    {
        yield return new WaitForEndOfFrame();
        if (wwwAvata != null)
        {
            yield return wwwAvata;
            // On error a default sprite is shown and the coroutine starts again. wwwAvata is now
            // null, so the new run only waits for the end of a frame and ends.
            if (!string.IsNullOrEmpty(wwwAvata.error))
            {
                wwwAvata.Dispose();
                wwwAvata = null;
                LoadAssetBundle.LoadSpriteToImage(raw_avata, "ui", "avata_normal_in_game");
                StartCoroutine(enumerator(idx));
                yield break;
            }
            if (wwwAvata.isDone)
            {
                Texture2D tx = GameControl.instance.MakeCircularTexture(wwwAvata.texture, 180, 180, 90, 90, 90);
                GameConfig.avatarTextures[idx - 1] = tx;
                raw_avata.texture = tx;
                wwwAvata.Dispose();
                wwwAvata = null;
            }
        }
    }
    public void SetAvatarTexture(Texture2D tx)
    {
        raw_avata.texture = tx;
    }
}
