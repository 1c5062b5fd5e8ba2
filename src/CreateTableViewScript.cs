/*
 * Drives a create-table dialog with two sliders, one that indexes the bet list held by GameControl
 * and one that picks a seat count from 2 up to a limit set by the current game. Set-up waits one
 * frame in a coroutine, then fixes the slider ranges, hooks the change handlers and runs them
 * once. The handlers store the chosen stake and seats, refresh the labels and enable or disable
 * the plus and minus buttons. The button methods step a slider by one and leave the rest to its
 * handler. OnClickOk passes stake and seats to the controller as OnCreateTable.
 */
using UnityEngine;
using System.Collections;
using Us.Mobile.CoreBase;
using Interface;
using Us.Mobile.CoreBase.Controller;
using UnityEngine.UI;
using UnityEngine.Events;
using Styx;
using Listener;

public class CreateTableViewScript : BaseAppScript
{
    [SerializeField]
    private Slider slider_bet;
    [SerializeField]
    private Slider slider_nuser;
    [SerializeField]
    private Text txt_bet;
    [SerializeField]
    private Text txt_nuser;

    [SerializeField]
    private UIButton btn_add_bet;
    [SerializeField]
    private UIButton btn_sub_bet;
    [SerializeField]
    private UIButton btn_add_user;
    [SerializeField]
    private UIButton btn_sub_user;
    /// <summary>
    /// Highest valid index into GameControl.instance.lItemBet, set in Wait; with three bets it is
    /// 2.
    /// </summary>
    private int dMax;

    int dMin;
    protected override void InitGameScriptInAwake()
    {
        base.InitGameScriptInAwake();
    }
    protected override IController CreateController()
    {
        return new CreateTableController(this);
    }
    protected override void InitGameScriptInStart()
    {
        base.InitGameScriptInStart();
        
        StartCoroutine(Wait());

    }
    /// <summary>
    /// Seats and stake chosen so far. Until Wait runs the handlers they hold these defaults, 1 seat
    /// and a stake of 0.
    /// </summary>
    int nuserTable = 1;
    int defaultBet = 0;
    IEnumerator Wait()
    {
        // Ranges and handlers are set only after the first frame ends, so until then the sliders
        // keep their scene settings.
        yield return new WaitForEndOfFrame();
        slider_bet.wholeNumbers = true;
        slider_nuser.wholeNumbers = true;
        dMin = 0;
        

        // An empty bet list gives -1 here, and the handler's lookup of index 0 then throws.
        dMax = GameControl.instance.lItemBet.Count - 1;
        slider_bet.minValue = (float)dMin;
        slider_bet.maxValue = (float)dMax;
        int userLimit = 4;
        // The seat limit depends on the game id stored in CurrentGameId, which is parsed as an int. A
        // value that is not numeric throws here and stops the rest of the set-up.
        switch (int.Parse(GameBootstrap.PrefsStore.CurrentGameId))
        {
            // Nine seats for these three games, five for the next three and four for any other id.
            case (int) EnumEventGame.TienLenDien:
            case (int) EnumEventGame.XapXeNam:
            case (int)EnumEventGame.XapXeAndroid:
                userLimit = 9;
                break;
            case (int)EnumEventGame.BaCay:
            case (int)EnumEventGame.Binh:
            case (int)EnumEventGame.Poker:
                userLimit = 5;
                break;

            default:
                userLimit = 4;
                break;
        }
        

        dMin1 = 2;
        dMax1 = userLimit;
        slider_nuser.minValue = (float)dMin1;
        slider_nuser.maxValue = (float)dMax1;

        
        slider_bet.onValueChanged.AddListener(OnValueChanged_Bet_Slider);
        slider_nuser.onValueChanged.AddListener(OnValueChanged_UserTab_Slider);
        slider_bet.value = 0;
        // The value 1 lies below the seat minimum of 2, so the slider clamps it to 2. The stake
        // starts at the first entry of the bet list.
        slider_nuser.value = 1;
        // A slider set to the value it already holds fires no onValueChanged, so the handlers run
        // here once to fill the stake, the seats, their labels and buttons from the sliders.
        OnValueChanged_Bet_Slider(slider_bet.value);
        OnValueChanged_UserTab_Slider(slider_nuser.value);
    }
    public void OnClickOk()
    {
        // Sends the stake amount rather than the slider index, followed by the seat count, as
        // event arguments to CreateTableController.
        Controller.OnHandleUIEvent("OnCreateTable", defaultBet, nuserTable);
    }

    private void ClickCancle(UnityAction event_control)
    {
        // Hides the dialog through its UIPopUp component and passes the callback on.
        GetComponent<UIPopUp>().HideDialog(event_control);
    }
    void OnValueChanged_Bet_Slider(float float_index)
    {

        // The slider value is an index, not an amount: index 1 picks the Mark of the second entry
        // in lItemBet, cast to int.
        defaultBet = (int)(GameControl.instance.lItemBet[(int)float_index].Mark);
        txt_bet.text = MoneyFormatter.FormatInteger(defaultBet);

        // At either end the button that would step past it is disabled. When dMax equals dMin this
        // first branch wins, so only minus stays enabled.
        if (float_index >= dMax)
        {
            btn_add_bet.enabled = false;
            btn_sub_bet.enabled = true;
        }
        else if (float_index <= dMin)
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

    void OnValueChanged_UserTab_Slider(float float_index)
    {
        // The slider uses whole numbers, so the cast keeps the count exact; for example, 5.0 gives
        // 5.
        nuserTable = (int)float_index;

        txt_nuser.text = nuserTable + "";

        if (float_index >= dMax1)
        {
            btn_add_user.enabled = false;
            btn_sub_user.enabled = true;
        }
        else if (float_index <= dMin1)
        {
            btn_add_user.enabled = true;
            btn_sub_user.enabled = false;
        }
        else
        {
            btn_add_user.enabled = true;
            btn_sub_user.enabled = true;
        }
    }
    public void OnClickAddBet()
    {
        // Steps the bet index up by one, clamped to dMax. Setting the slider fires the bet handler
        // only when the value changes; at index 2 of a maximum of 2, the step to 3 clamps back and
        // only the button states here apply.
        int currentSlider = (int)slider_bet.value;
        currentSlider += 1;
        if (currentSlider >= dMax)
        {
            currentSlider = dMax;
            btn_add_bet.enabled = false;
            btn_sub_bet.enabled = true;
        }
        else
        {
            btn_add_bet.enabled = true;
            btn_sub_bet.enabled = true;
        }
        slider_bet.value = currentSlider;

    }
    public void OnClickSubBet()
    {
        // Mirrors the add step: from index 0 the step to -1 clamps back to dMin and leaves the
        // slider unchanged.
        int currentSlider = (int)slider_bet.value;
        currentSlider -= 1;
        if (currentSlider <= dMin)
        {
            currentSlider = dMin;
            btn_add_bet.enabled = true;
            btn_sub_bet.enabled = false;
        }
        else
        {
            btn_add_bet.enabled = true;
            btn_sub_bet.enabled = true;
        }
        
        slider_bet.value = currentSlider;
    }

    /// <summary>
    /// Seat range of slider_nuser, set in Wait to 2 and the game's seat limit.
    /// </summary>
    int dMax1;

    int dMin1;
    public void OnClickAddUser()
    {
        // Same stepping as the bet buttons, but on the seat count: 4 with a limit of 5 becomes 5
        // and disables plus.
        int currentSlider = (int)slider_nuser.value;
        currentSlider += 1;
        if (currentSlider >= dMax1)
        {
            currentSlider = dMax1;
            btn_add_user.enabled = false;
            btn_sub_user.enabled = true;
        }
        else
        {
            btn_add_user.enabled = true;
            btn_sub_user.enabled = true;
        }
        slider_nuser.value = currentSlider;
    }
    public void OnClickSubUser()
    {
        int currentSlider = (int)slider_nuser.value;
        currentSlider -= 1;
        if (currentSlider <= dMin1)
        {
            currentSlider = dMin1;
            btn_add_user.enabled = true;
            btn_sub_user.enabled = false;
        }
        else
        {
            btn_add_user.enabled = true;
            btn_sub_user.enabled = true;
        }
        slider_nuser.value = currentSlider;
    }

}
