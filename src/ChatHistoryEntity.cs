/*
 * Fills one chat history row with message text and, if an icon name is given, activates the row
 * and loads the matching emotion sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
public class ChatHistoryEntity : MonoBehaviour {

    [SerializeField]
    private Text messTxt;
    [SerializeField]
    private Image imgEmo;

    public void SetMessage(string message, string iconName) {
        messTxt.text = message;
        if(!string.IsNullOrEmpty(iconName)) {
            gameObject.SetActive(true);
            GameControl.instance.StartCoroutine(SetIcon(iconName));
        }
    }
    IEnumerator SetIcon(string iconName) {
        // Waits for the end of the frame, so the sprite loads only after the row is active.
        yield return new WaitForEndOfFrame();
        LoadAssetBundle.LoadSpriteToImage( imgEmo, "emotions", "icon_" + iconName, null, null);
    }
}
