/*
 * One lobby game tile. SetGame stores a type key and a name and shows the icon mapped to the key.
 * A click plays a short wobble and asks LobbyViewScript to connect to that game. The getters
 * return the stored key and name.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ItemGame : MonoBehaviour
{
    public Image img_game;
    private string typeGame = string.Empty;
    private string nameGame = string.Empty;

    public void SetGame(string typeGame, string nameGame)
    {
        this.typeGame = typeGame;
        this.nameGame = nameGame;
        // Game types with no gameIconMap entry keep whatever image the prefab already has.
        if (GameConfig.gameIconMap.ContainsKey(typeGame))
        {
            LoadAssetBundle.LoadSpriteToImage(img_game, "ui", GameConfig.gameIconMap[typeGame]);
        }
    }

    public void ClickItemGame()
    {
        Transform itemGame = this.gameObject.transform;
        // Four 0.05 s rotations to -20, 0, 20 and 0 degrees take 0.2 s in all. The connect call
        // below runs at once and does not wait for the sequence.
        Tween t1 = itemGame.DOLocalRotate(new Vector3(0, 0, -20f), 0.05f);
        Tween t2 = itemGame.DOLocalRotate(new Vector3(0, 0, 0), 0.05f);
        Tween t3 = itemGame.DOLocalRotate(new Vector3(0, 0, 20f), 0.05f);
        Tween t4 = itemGame.DOLocalRotate(new Vector3(0, 0, 0), 0.05f);
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(t1);
        mySequence.Append(t2);
        mySequence.Append(t3);
        mySequence.Append(t4);
        mySequence.Play().OnComplete(() =>
       {
       });
        if (LobbyViewScript.instance != null)
            LobbyViewScript.instance.ConnectToGame(typeGame, nameGame);
    }

    public string GetGameKey()
    {
        return this.typeGame;
    }

    public string GetGameInfo()
    {
        return this.nameGame;
    }
}
