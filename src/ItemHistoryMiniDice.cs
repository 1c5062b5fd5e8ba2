/*
 * Shows one past round in a history row: SetDiceValues loads a "ls_"-prefixed sprite for each die
 * and writes the total, yellow above 10 and white otherwise. It keeps the array for GetDiceValues.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemHistoryMiniDice : MonoBehaviour
{
    [SerializeField]
    private Text txt_value;

    [SerializeField]
    private Image[] img_dices;

    private int[] list;

    public void SetDiceValues(int[] dicePoint)
    {
        list = dicePoint;
        int num = 0;
        for (int i = 0; i < dicePoint.Length; i++)
        {
            num += dicePoint[i];
            LoadAssetBundle.LoadSpriteToImage(img_dices[i], "dice", "ls_" + dicePoint[i]);
        }

        txt_value.text = num + string.Empty;
        txt_value.color = Color.white;
        if (num > 10)
        {
            txt_value.color = Color.yellow;
        }
    }

    public int[] GetDiceValues()
    {
        return list;
    }
}
