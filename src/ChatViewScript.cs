/*
 * Builds and runs a chat popup for card-game tables. At start it fills one panel with quick-phrase
 * buttons and another with twelve emotion-icon buttons, each cloned from an asset-bundle prefab.
 * The phrase set is the poker list when isPoker is set; otherwise it is a per-game list chosen
 * from the stored current game id. Clicking a button, or sending typed text, raises a
 * "SendTextRequest" or "SendEmotionRequest" event on the controller, and the popup then hides
 * itself after a short delay. Each button's name holds what its click needs: an index into the
 * phrase array, or an emotion key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Us.Mobile.CoreBase;
using DG.Tweening;
using UnityEngine.UI;
using Interface;
using System;

public class ChatViewScript : BaseAppScript
{
    /// <summary>
    /// Parent for the quick-phrase buttons that init or initPoker creates.
    /// </summary>
    [SerializeField]
    Transform tf_parent_text;
    /// <summary>
    /// Parent for the twelve emotion-icon buttons.
    /// </summary>
    [SerializeField]
    Transform tf_parent_smile;
    /// <summary>
    /// Free-text input, read and cleared by OnClickSendText.
    /// </summary>
    [SerializeField]
    InputField ip_chat;
    /// <summary>
    /// Picks initPoker over init at start, and makes EmotionChatIndex read _poker instead of
    /// _emotions; both uses must agree, since button indices only cover the array they were built
    /// from.
    /// </summary>
    [SerializeField] bool isPoker;

    /// <summary>
    /// Active phrase set, assigned only in init, so it stays null in poker mode, where
    /// EmotionChatIndex reads _poker instead.
    /// </summary>
    string[] _emotions;
    /// <summary>
    /// Fallback phrase set, used when the game id matches none of init's cases. Each per-game array
    /// holds twelve phrases, and the number of phrase buttons follows the array length rather than
    /// a fixed count.
    /// </summary>
    string[] _nomals = new string[]
    {
        "Thua đi cưng!",
        "Sẵn sàng đi bạn ơi!",
        "Bài đen quá!",
        "Đỡ được không:))",
        "Solo bạn ơi!",
        "Cho đánh với nào!",
        "Nhanh lên thím!",
        "Tăng cược lên nào!",
        "Hên thế!",
        "Đen vãi:(",
        "Tuổi gì mà đòi đỡ!",
        "Thối 2 roài:("
    };

    /// <summary>
    /// Chosen by init for game id 8004.
    /// </summary>
    string[] _maubinh = new string[]
    {
        "Bài chán thế!",
        "Sập hầm rồi:(",
        "Xếp nhanh nào, đầu lâu vãi!",
        "Đen vãi!",
        "Sẵn sàng nhanh nào!",
        "Tăng cược lên nào!",
        "Solo đi thím!",
        "Hên thế!",
        "Mậu binh hụt:((",
        "Bắt sập làng nè!",
        "Nhanh hộ cái!!!",
        "Bài đỏ vãi!"
    };

    /// <summary>
    /// Chosen by init for game id 8012.
    /// </summary>
    string[] _xito = new string[]
    {
        "Bài như sht:))",
        "Thế mà cũng đòi sâm:D",
        "Sẵn sàng nhanh nào!",
        "Tuổi gì mà bắt!",
        "Xơi quà rồi:))",
        "Cảm ơn chú nhé:D",
        "Xin đa tạ:D",
        "Hên thế!",
        "Đánh hay đấy!",
        "Liều ăn nhiều!",
        "Cóng chưa:))",
        "Đen đừng hỏi!"
    };

    /// <summary>
    /// Chosen by init for game id 8006.
    /// </summary>
    string[] _sam = new string[]
    {
        "Cảm ơn chú nhé!",
        "Xơi đi anh!",
        "Tăng cược lên nào!",
        "Nhanh lên, nghĩ lâu vậy!",
        "Sẵn sàng nhanh nào!",
        "Mình xin:)",
        "Xin cây chốt đi!",
        "Còn non và xanh lắm!",
        "Móm rồi:((",
        "Đánh hay ghê:))",
        "Hên thế!",
        "Ù rồi!"
    };

    /// <summary>
    /// Chosen by init for game id 8013.
    /// </summary>
    string[] _bacay = new string[]
    {
        "Liều ăn nhiều!",
        "Chẵn đi! Chẵn đi!",
        "Làm giàu không khó:))",
        "Lẻ cmnr:))",
        "Không phải xoắn!",
        "Chẵn rồi bà con ơiiiiii!",
        "Gà quá!",
        "Còn non và xanh lắm!",
        "Đánh hay ghê:))",
        "Tất tay đê!",
        "Đánh ngu vãi chưởng!",
        "Chia buồn với các thím!"
    };

    /// <summary>
    /// Chosen by init for game id 8008.
    /// </summary>
    string[] _tlmn = new string[]
    {
        "Liều ăn nhiều!",
        "Tố nữa đi nào!",
        "Tất tay đê!",
        "Dám theo không?",
        "Bài đen vãi!",
        "Thùng phá sảnh rồi!",
        "Sẵn sàng nhanh nào!",
        "Hên thế!",
        "Còn non và xanh lắm!",
        "Nhát gan thế!",
        "Chú tuổi gì:))",
        "Lâu thế, chơi hay nghỉ đây:)",
    };

    /// <summary>
    /// Chosen by init for game id 8010.
    /// </summary>
    string[] _phom = new string[]
    {
        "Dám theo không?",
        "Nhát gan thế!",
        "Dám tất tay không?",
        "Tố nữa đi nào!",
        "Chơi đẹp đấy!",
        "Bài này vô đối rồi",
        "Liều ăn nhiều!",
        "Đen vãi:(",
        "Tất tay đê!",
        "Sao phải xoắn!",
        "Gà vãi!",
        "Gặp may rồi!"

    };

    /// <summary>
    /// Poker phrase set: eight entries come from StringDecoder.Decode when the field is
    /// initialized, followed by two literals. Its length, ten, sets how many phrase buttons
    /// initPoker creates.
    /// </summary>
    string[] _poker = new string[]{
    StringDecoder.Decode(new byte[] { 64, 106, 223, 47, 102, 188, 183, 95, 78, 231, 245, 214, 23, 51, 216, 190, 204, 147, 53, 124, 97, 23, 239, 44, 16, 57, 109, 124, 208, 126, 28, 79, 134, 224, 5, 209, 135, 22, 22, 58, 137, 34, 43, 189, 251, 68, 56, 122, 91, 157, 222, 255, 137, 142, 60, 250, 226, 169, 1, 167, 143, 4, 105, 120, 181, 82, 64, 73, 14, 115, 114, 146, 174, 157, 148, 152, 45, 46, 34, 223, 130, 123, 220, 224, 12, 137, 41, 41, 191, 220, 108, 114, 106, 221, 193, 200, 79, 2, 176, 72, 168, 41, 165, 100, 64, 27, 15, 10, 158, 95, 115, 5, 226, 9, 187, 99, 22, 89, 112, 76, 46, 128, 216, 84, 171, 63, 2, 4 }, true),
    StringDecoder.Decode(new byte[] { 11, 201, 36, 13, 192, 4, 99, 95, 89, 209, 192, 214, 120, 98, 56, 163, 7, 195, 248, 227, 228, 220, 165, 198, 235, 211, 222, 165, 93, 226, 241, 214, 38, 178, 201, 69, 219, 213, 146, 76, 77, 151, 207, 176, 185, 162, 18, 90, 218, 29, 245, 80, 242, 27, 104, 241, 145, 67, 75, 98, 209, 216, 77, 43, 153, 231, 211, 149, 196, 201, 175, 244, 109, 252, 200, 92, 178, 69, 66, 0, 36, 56, 255, 171, 42, 29, 74, 245, 46, 43, 27, 200, 181, 160, 94, 194, 154, 236, 255, 221, 199, 58, 248, 57, 161, 159, 111, 201, 213, 152, 106, 46, 96, 217, 88, 38, 100, 142, 123, 252, 7, 212, 223, 142, 93, 148, 247, 125 }, true),
    StringDecoder.Decode(new byte[] { 45, 17, 112, 120, 223, 59, 168, 251, 170, 184, 132, 112, 22, 151, 209, 226, 22, 132, 144, 132, 207, 14, 176, 160, 62, 26, 35, 35, 28, 174, 98, 83, 165, 160, 179, 230, 203, 166, 88, 16, 30, 31, 200, 143, 166, 23, 60, 185, 103, 30, 179, 111, 99, 200, 215, 223, 53, 136, 156, 123, 58, 122, 127, 220, 198, 41, 255, 175, 91, 160, 83, 38, 222, 237, 241, 87, 248, 121, 178, 145, 70, 2, 137, 146, 179, 229, 39, 201, 96, 7, 239, 25, 194, 44, 254, 140, 122, 211, 172, 241, 181, 137, 213, 3, 189, 59, 45, 170, 216, 140, 42, 207, 89, 248, 217, 172, 60, 74, 77, 193, 113, 199, 129, 204, 17, 94, 57, 181 }, true),
    StringDecoder.Decode(new byte[] { 74, 201, 52, 1, 155, 49, 176, 189, 8, 54, 39, 233, 89, 101, 252, 0, 3, 230, 15, 240, 102, 103, 191, 137, 1, 48, 124, 131, 180, 86, 119, 62, 254, 17, 15, 53, 19, 53, 186, 140, 90, 243, 167, 172, 219, 189, 34, 3, 184, 75, 134, 205, 11, 2, 214, 112, 123, 212, 63, 2, 158, 46, 139, 231, 120, 51, 21, 47, 200, 236, 178, 6, 198, 184, 91, 113, 131, 43, 6, 52, 179, 253, 11, 189, 149, 12, 30, 237, 140, 96, 181, 189, 94, 30, 109, 190, 199, 89, 183, 245, 207, 108, 50, 92, 220, 204, 105, 94, 83, 89, 238, 165, 199, 77, 123, 104, 42, 74, 53, 167, 14, 137, 232, 124, 232, 201, 85, 159 }, true),
    StringDecoder.Decode(new byte[] { 59, 117, 50, 120, 249, 153, 70, 230, 50, 254, 225, 104, 217, 242, 166, 143, 157, 219, 6, 164, 57, 90, 191, 60, 13, 199, 143, 66, 172, 38, 133, 37, 82, 175, 43, 231, 8, 52, 8, 31, 70, 178, 170, 114, 7, 72, 15, 138, 20, 144, 231, 56, 44, 238, 9, 109, 163, 18, 64, 28, 51, 254, 193, 178, 34, 221, 122, 221, 120, 178, 27, 124, 101, 56, 142, 192, 69, 1, 229, 146, 41, 91, 33, 157, 125, 114, 187, 115, 226, 178, 47, 230, 132, 233, 118, 83, 220, 34, 3, 206, 126, 168, 93, 125, 141, 133, 147, 132, 161, 144, 137, 178, 20, 183, 190, 62, 162, 203, 243, 90, 192, 65, 127, 209, 214, 87, 77, 16 }, true),
    StringDecoder.Decode(new byte[] { 65, 245, 202, 33, 118, 19, 164, 233, 91, 194, 185, 241, 197, 80, 105, 227, 41, 254, 251, 181, 180, 202, 64, 14, 204, 154, 140, 197, 235, 195, 8, 14, 165, 90, 138, 124, 202, 140, 89, 123, 53, 222, 210, 156, 188, 247, 78, 78, 194, 221, 251, 85, 210, 189, 207, 155, 8, 36, 88, 44, 24, 63, 221, 226, 211, 252, 211, 147, 47, 166, 214, 170, 4, 247, 150, 28, 10, 222, 181, 76, 245, 113, 125, 209, 23, 209, 36, 41, 153, 205, 55, 113, 215, 22, 37, 173, 169, 198, 190, 207, 200, 219, 57, 14, 196, 130, 140, 221, 64, 128, 193, 91, 240, 19, 46, 117, 40, 250, 176, 6, 1, 131, 44, 180, 195, 160, 75, 115 }, true),
    StringDecoder.Decode(new byte[] { 44, 96, 115, 53, 181, 7, 66, 158, 52, 192, 190, 222, 218, 30, 94, 62, 91, 162, 250, 53, 171, 190, 220, 82, 145, 162, 32, 249, 121, 64, 170, 51, 203, 67, 96, 250, 132, 2, 121, 42, 64, 169, 236, 125, 118, 207, 33, 51, 141, 202, 122, 198, 67, 40, 222, 69, 186, 25, 222, 20, 186, 29, 138, 182, 153, 140, 53, 5, 154, 68, 194, 32, 16, 162, 246, 225, 145, 68, 102, 34, 170, 60, 141, 35, 221, 64, 114, 46, 69, 76, 186, 53, 185, 186, 222, 223, 46, 25, 111, 152, 118, 131, 209, 119, 132, 127, 226, 215, 70, 252, 53, 129, 220, 30, 239, 149, 216, 18, 123, 137, 101, 53, 35, 236, 111, 144, 185, 59 }, true),
    StringDecoder.Decode(new byte[] { 117, 206, 218, 220, 42, 154, 95, 20, 156, 128, 234, 73, 227, 27, 165, 112, 42, 198, 14, 16, 67, 200, 184, 71, 96, 169, 45, 130, 255, 142, 4, 175, 207, 239, 227, 48, 137, 83, 174, 103, 206, 85, 12, 28, 135, 99, 57, 133, 154, 175, 77, 107, 22, 220, 232, 117, 22, 47, 99, 139, 239, 70, 175, 104, 228, 153, 184, 242, 12, 172, 42, 202, 93, 199, 94, 115, 143, 127, 104, 216, 130, 36, 20, 155, 80, 44, 94, 102, 35, 78, 31, 253, 194, 9, 198, 219, 195, 99, 54, 43, 138, 101, 40, 64, 138, 243, 42, 180, 175, 133, 247, 80, 147, 17, 206, 71, 155, 203, 157, 236, 23, 184, 32, 130, 198, 251, 178, 150 }, true),
    "^Đen vãi!!!!",
    "Lúa đã về @@^"
};

    /// <summary>
    /// Only defers to the base class; no chat setup happens in Awake.
    /// </summary>
    protected override void InitGameScriptInAwake()
    {
        base.InitGameScriptInAwake();
    }

    /// <summary>
    /// Hands this view to a new ChatController2.
    /// </summary>
    protected override IController CreateController()
    {
        return new ChatController2(this);
    }

    protected override void InitGameScriptInStart()
    {
        base.InitGameScriptInStart();
        // Both coroutines build the same twelve emotion icons. They differ in which phrase array
        // they use and in initPoker resetting each button's local z.
        if (isPoker)
        {
            StartCoroutine(initPoker());
        }
        else
        {
            StartCoroutine(init());
        }

    }
    IEnumerator init()
    {
        // int.Parse throws if the stored id is not integer text, which ends the coroutine before
        // any button is built. Example: "8004" selects _maubinh, and "9999" falls to _nomals.
        int game_id = int.Parse(GameBootstrap.PrefsStore.CurrentGameId);
        switch (game_id)
        {
            case 8006: _emotions = _sam; break;
            case 8004: _emotions = _maubinh; break;
            case 8012: _emotions = _xito; break;
            case 8013: _emotions = _bacay; break;
            case 8008: _emotions = _tlmn; break;
            case 8010: _emotions = _phom; break;
            default: _emotions = _nomals; break;
        }

        // Loading starts only after the end of the current frame.
        yield return new WaitForEndOfFrame();
        // The callback creates one button per phrase, so the count equals _emotions.Length.
        LoadAssetBundle.LoadPrefab("prefabs", "ButtonChatText", (mObj) =>
        {
            for(int i = 0; i < _emotions.Length; i++)
            {
                // mBtn is declared inside the loop body, so each click closure captures its own
                // button and not the last one created.
                GameObject mBtn = Instantiate(mObj);
                mBtn.transform.SetParent(tf_parent_text);
                mBtn.transform.localScale = Vector3.one;
                // The name stores the index as text. For example, the third button is named "2",
                // and EmotionChatIndex parses that back to read _emotions[2]. Renaming these
                // buttons elsewhere would break the lookup.
                mBtn.name = i + "";
                mBtn.GetComponentInChildren<Text>().text = _emotions[i];
                mBtn.GetComponent<UIButton>()._onClick.AddListener(()=>
                {
                    EmotionChatIndex(mBtn);
                });
            }
            // The loaded template is destroyed once all its copies exist; the copies stay in the
            // panel.
            Destroy(mObj);
        },null);

        yield return new WaitForEndOfFrame();
        List<Image> listImg = new List<Image>();
        LoadAssetBundle.LoadPrefab("prefabs", "ItemEmotion", (iObk) => {
            // Fixed at twelve icons. Names run e1 to e12 and sprites icon_1 to icon_12 from the
            // "emotions" bundle, both offset by one from i.
            for (int i = 0;i<12;i++)
            {
                GameObject mBtn = Instantiate(iObk);
                mBtn.transform.SetParent(tf_parent_smile);
                mBtn.transform.localScale = Vector3.one;
                mBtn.name = "e" + (i + 1);
                Image imgs = mBtn.GetComponent<Image>();
                listImg.Add(imgs);
                // Loads the sprite into the icon's Image with no callbacks, so the icon may appear
                // before its sprite arrives.
                LoadAssetBundle.LoadSpriteToImage(imgs, "emotions", "icon_" + (i + 1), null, null);
                mBtn.GetComponent<UIButton>()._onClick.AddListener(() =>
                {
                    EmotionIndex(mBtn);
                });
            }
            Destroy(iObk);
        }, null);
    }

    public void OnClickSendText()
    {
        // Trimming makes whitespace-only input count as empty. In that case nothing is sent, the
        // field keeps its text and the popup stays open.
        string messageSend = ip_chat.text.Trim();
        if (string.IsNullOrEmpty(messageSend))
        {
            return;
        }
        Controller.OnHandleUIEvent("SendTextRequest", new object[] { messageSend });
        // The field is cleared only after the request has been handed to the controller.
        ip_chat.text = string.Empty;
        DelayedHide(.2f);
    }

    /// <summary>
    /// Handles clicks from both phrase panels and sends the phrase text itself, not its index,
    /// looked up through the number in the button name.
    /// </summary>
    void EmotionChatIndex(GameObject mBtn)
    {
        string message = string.Empty;
        if (isPoker)
        {
            message = _poker[int.Parse(mBtn.name)];
        }
        else
        {
            // Reads _emotions, which only init assigns, so this branch relies on init having run.
            message = _emotions[int.Parse(mBtn.name)];

        }
        Controller.OnHandleUIEvent("SendTextRequest", new object[] { message });
        DelayedHide(.2f);
    }

    /// <summary>
    /// Sends the button name prefixed with "*", for example "*e5" for the fifth icon. The popup
    /// hides after 0.5 s, longer than the 0.2 s used for text.
    /// </summary>
    void EmotionIndex(GameObject mBtn)
    {
        string iName = mBtn.name;
        Controller.OnHandleUIEvent("SendEmotionRequest", new object[] { "*" + iName });
        DelayedHide(.5f);
    }

    /// <summary>
    /// Starts DelayHide as a coroutine on this component, so the call returns at once.
    /// </summary>
    void DelayedHide(float time = .2f)
    {
        StartCoroutine(DelayHide(time));
    }

    /// <summary>
    /// Waits in scaled game time, then hides through the UIPopUp on the same GameObject.
    /// GetComponent returns null if that component is missing, and the call then throws.
    /// </summary>
    IEnumerator DelayHide(float time)
    {
        yield return new WaitForSeconds(time);
        GetComponent<UIPopUp>().HideDialog();
    }

    /// <summary>
    /// Poker counterpart of init; it needs no game id, because _poker is fixed.
    /// </summary>
    IEnumerator initPoker()
    {
        yield return new WaitForEndOfFrame();
        LoadAssetBundle.LoadPrefab("prefabs", "ButtonChatText", (mObj) =>
        {
            for (int i = 0; i < _poker.Length; i++)
            {
                GameObject mBtn = Instantiate(mObj);
                mBtn.transform.SetParent(tf_parent_text);
                mBtn.transform.localScale = Vector3.one;
                // Keeps the parented position's x and y but sets local z to 0, so every phrase
                // button lies flat in its parent's plane.
                Vector3 p = mBtn.transform.localPosition;
                p.z = 0;
                mBtn.transform.localPosition = p;
                // Same index-in-name scheme as init, here resolved against _poker by
                // EmotionChatIndex.
                mBtn.name = i + "";
                mBtn.GetComponentInChildren<Text>().text = _poker[i];
                mBtn.GetComponent<UIButton>()._onClick.AddListener(() =>
                {
                    EmotionChatIndex(mBtn);
                });
            }
            Destroy(mObj);
        }, null);

        yield return new WaitForEndOfFrame();
        List<Image> listImg = new List<Image>();
        LoadAssetBundle.LoadPrefab("prefabs", "ItemEmotion", (iObk) => {
            // Same twelve icons, names and sprites as init, also with local z reset to 0.
            for (int i = 0; i < 12; i++)
            {
                GameObject mBtn = Instantiate(iObk);
                mBtn.transform.SetParent(tf_parent_smile);
                mBtn.transform.localScale = Vector3.one;
                mBtn.transform.localScale = Vector3.one;
                Vector3 p = mBtn.transform.localPosition;
                p.z = 0;
                mBtn.transform.localPosition = p;
                mBtn.name = "e" + (i + 1);
                Image imgs = mBtn.GetComponent<Image>();
                listImg.Add(imgs);
                LoadAssetBundle.LoadSpriteToImage(imgs, "emotions", "icon_" + (i + 1), null, null);
                mBtn.GetComponent<UIButton>()._onClick.AddListener(() =>
                {
                    EmotionIndex(mBtn);
                });
            }
            Destroy(iObk);
        }, null);
    }
}
