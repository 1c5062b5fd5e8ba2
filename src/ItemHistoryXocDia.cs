/*
 * Shows one history entry for this dice game and the arrow beside it. ShowDiceResult stores the
 * result and repaints each dice image slot with one of two theme sprites. The arrow methods toggle
 * the arrow's parent and flip the arrow vertically.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemHistoryXocDia : MonoBehaviour
{

    [SerializeField] private Image[] img_dices;
    [SerializeField] GameObject obj_arrow;
    private int diceResult;
    public int DiceResult
    {
        get { return diceResult; }
        set { diceResult = value; }
    }

    public void ShowDiceResult(int _diceResult)
    {
        this.DiceResult = _diceResult;
        int blueNumber = 0;
        // Results 1 to 6 set how many leading slots get the white sprite, and the rest get the
        // orange one. Example: a result of 4 gives 3 white slots followed by orange. Any other
        // value leaves the count at 0, so every slot is orange. img_dices needs at least 4
        // entries, or the first loop runs past its end.
        switch (_diceResult)
        {
            case 1:
                blueNumber = 2;
                break;
            case 2:
                blueNumber = 3;
                break;
            case 3:
                blueNumber = 0;
                break;
            case 4:
                blueNumber = 3;
                break;
            case 5:
                blueNumber = 1;
                break;
            case 6:
                blueNumber = 4;
                break;
            default:
                break;
        }


        for (int i = 0; i < blueNumber; i++)
        {
            Image slot = img_dices[i];
            LoadAssetBundle.LoadSpriteToImage(slot, "ui", EmoteNames.whiteTheme);
        }

        for (int i = blueNumber; i < img_dices.Length; i++)
        {
            Image slot = img_dices[i];
            LoadAssetBundle.LoadSpriteToImage(slot, "ui", EmoteNames.orangeTheme);
        }
    }

    public void SetArrowVisible(bool isActive)
    {
        // The arrow's parent is toggled, not the arrow itself, so every sibling under that parent
        // appears or hides with it.
        obj_arrow.transform.parent.gameObject.SetActive(isActive);
    }

    public void SetArrowDirection(bool isEven)
    {
        Vector3 vec = obj_arrow.transform.localScale;
        // Only the y scale changes, so the arrow faces up for even and mirrored for odd, while x
        // and z keep their current values.
        vec.y = isEven ? 1 : -1;
        obj_arrow.transform.localScale = vec;
    }
}
