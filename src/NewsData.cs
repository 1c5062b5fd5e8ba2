using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A news popup pushed by the tracking server: its picture, close button and buttons.
/// </summary>
public class NewsData
{
    public int type;
    public string id;
    public bool allowClose;
    public string url;
    public Vector2 posButtonClose;
    public List<NotiButton> arrButton;
}

/// <summary>
/// A button of a news popup and what it does.
/// </summary>
public class NotiButton
{
    public string type;
    public Vector2 pos;
    public bool showTextButton;
    public string btn;
    public bool isClose;
    public string amount;
    public string itemID;
    public string value;
    public string cost;
    public string bonus;
    public int suggestBet;
    public List<NotiSms> arrSms;
    public string urllink;
    public bool isFull;
    public Vector2 size;
    public string urlPopupSms;
    public int styleButton;
}

/// <summary>
/// An SMS a news button can send.
/// </summary>
public class NotiSms
{
    public string add;
    public string syntax;
    public string urlBtnSms;
}
