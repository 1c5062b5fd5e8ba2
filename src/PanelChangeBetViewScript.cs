/*
 * Lets the player pick a stake from GameControl.instance.lItemBet using a slider whose value is an
 * index into that list, plus add and subtract buttons that step the index by one. Each change of
 * index looks up that entry's Mark, shows it formatted and stores it in value_select. OnClickOk
 * hands value_select to ChangeBetController's ChangeBetRequest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelChangeBetViewScript : Us.Mobile.CoreBase.BaseAppScript
{
    #region Variables

    [SerializeField]
    Slider slider_bet;
    [SerializeField]
    Text txt_bet;
    [SerializeField]
    UIButton btn_add_bet;
    [SerializeField]
    UIButton btn_sub_bet;

    /// <summary>
    /// Mark of the selected entry, not the slider index.
    /// </summary>
    int value_select;
    int MaxValueBet;
    int MinValueBet;

    #endregion
    #region Base Class
    protected override void InitGameScriptInAwake()
    {
        base.InitGameScriptInAwake();
    }
    protected override Interface.IController CreateController()
    {
        return new ChangeBetController(this);
    }
    protected override void InitGameScriptInStart()
    {
        base.InitGameScriptInStart();
        StartCoroutine(_InitAllThingProcess());
    }
    IEnumerator _InitAllThingProcess()
    {
        yield return new WaitForEndOfFrame();
        slider_bet.wholeNumbers = true;
        MinValueBet = 0;
        // A list of 5 entries gives a slider range of 0 to 4.
        MaxValueBet = GameControl.instance.lItemBet.Count - 1;
        slider_bet.minValue = MinValueBet;
        slider_bet.maxValue = MaxValueBet;
        slider_bet.onValueChanged.AddListener(_EventOnSliderChange);
        slider_bet.value = 0;
        // Setting the value the slider already holds raises no onValueChanged, so the handler runs
        // here once to fill value_select and the label.
        _EventOnSliderChange(slider_bet.value);
    }
    #endregion
    public void OnClickOk()
    {
        Controller.OnHandleUIEvent("ChangeBetRequest", value_select);
    }

    private void _destroyProcess(UnityEngine.Events.UnityAction actionCallBack)
    {
        GetComponent<UIPopUp>().HideDialog(actionCallBack);
    }
    private void _EventOnSliderChange(float value)
    {
        // The slider holds whole numbers, so the cast picks exactly one entry; add is disabled at
        // the top index and subtract at the bottom.
        value_select = (int)GameControl.instance.lItemBet[(int)value].Mark;
        txt_bet.text = MoneyFormatter.FormatInteger(value_select);

        if (value >= MaxValueBet)
        {
            btn_add_bet.enabled = false;
            btn_sub_bet.enabled = true;
        }
        else if (value <= MinValueBet)
        {
            btn_add_bet.enabled = true;
            btn_sub_bet.enabled = false;
        }
        else
        {
            btn_add_bet.enabled = true;
            btn_sub_bet.enabled = true;
        }
    }

    #region UI
    public void OnClickAddBet()
    {
        int i = (int)slider_bet.value;
        i++;
        // Assigning the slider value raises _EventOnSliderChange, which refreshes value_select,
        // the label and the button states. A step past the top is clamped, so from 4 on a 0–4
        // slider it stays at 4 with add disabled.
        if (i >= MaxValueBet)
        {
            i = MaxValueBet;
            btn_add_bet.enabled = false;
            btn_sub_bet.enabled = true;
        }
        else
        {
            btn_add_bet.enabled = true;
            btn_sub_bet.enabled = true;
        }

        slider_bet.value = i;
    }

    public void OnClickSubBet()
    {
        int i = (int)slider_bet.value;
        i--;
        // A step below zero is clamped to MinValueBet, leaving the slider value unchanged and
        // subtract disabled.
        if (i <= MinValueBet)
        {
            i = MinValueBet;
            btn_add_bet.enabled = true;
            btn_sub_bet.enabled = false;
        }
        else
        {
            btn_add_bet.enabled = true;
            btn_sub_bet.enabled = true;
        }

        slider_bet.value = i;

    }
    #endregion
}
