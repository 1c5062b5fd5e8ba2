/*
 * One invite row bound to a UserSummary. Refresh shows the name, the abbreviated balance and V
 * followed by the vip level. A click sends an ivp event with T 1, the user id and the table bet.
 * It then shrinks the row over 0.2 s, destroys it and removes its entry from the invite view's
 * list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using DG.Tweening;

public class ItemInviteUI : MonoBehaviour
{
    [SerializeField]
    Text txt_name;

    [SerializeField]
    Text txt_money;
    [SerializeField]
    Text txt_vip;

    [SerializeField]
    UIButton btn_invite;

    public UserSummary InviteData { get; set; }
    public void Refresh()
    {
        this.txt_name.text = InviteData.Name;
        this.txt_money.text = MoneyFormatter.FormatAbbreviated(InviteData.Balance);
        this.txt_vip.text = "V" + InviteData.Vip;
    }

    public void OnClick()
    {
        JObject jobject = new JObject();
        jobject["evt"] = "ivp";
        jobject["T"] = "1";
        jobject["OID"] = InviteData.Id;
        jobject["AG"] = GameConfig.tableBet;
        GameControl.instance.cubeia.SendServiceTransport(jobject);
        this.transform.DOScale(0, 0.2f).OnComplete(() =>
        {
            Destroy(this.gameObject);
            if(InviteFriendViewScript.instance != null)
            {
                InviteFriendViewScript.instance.list.Remove(InviteData);
            }
        });
    }
}
