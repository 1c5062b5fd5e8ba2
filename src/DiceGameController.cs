/*
 * Plays a Spine shaker animation on a UI skeleton and shows, then hides, the dice objects on
 * timers alongside it. Each play method starts an animation on track 0, invokes the caller's
 * callback when it completes, and starts two delayed coroutines, one showing the dice and a later
 * one hiding them. The roll variant loads the three face sprites first.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using Spine.Unity;

public class DiceGameController : MonoBehaviour
{
    [SerializeField]
    SkeletonGraphic skeletonAnimation;
    [SerializeField]
    GameObject[] objDices;
    [SerializeField]
    Image[] spriteDices;
    float timeDisplayDice = .2f;
    public float ResultDelayScale = 5.6F;
    public float RevealDelayScale = 16.4F;
    public void PlayXocDia (UnityAction onComplete)
    {
        if (skeletonAnimation != null)
        {
            // The callback only fires if a skeleton is assigned; the dice timers run regardless.
            skeletonAnimation.AnimationState.SetAnimation(0, "xocdia", false).Complete += trackEntry => {
                if (onComplete != null)
                    onComplete();
            };
        }
        StartCoroutine(displayDices(timeDisplayDice, true));
        // With the default 0.2 s, dice appear at 0.2 s and hide at 1.12 s.
        StartCoroutine(displayDices(timeDisplayDice * 5.6f, false));
    }
    public void PlayMobatRoll (UnityAction onComplete, string d1, string d2, string d3)
    {
		SetDiceSprites (d1, d2, d3);

        if (skeletonAnimation != null)
        {
            skeletonAnimation.AnimationState.SetAnimation(0, "mobat", false).Complete += trackEntry => {
                if (onComplete != null)
                    onComplete();
            };
        }
        // Defaults show dice at 1.12 s and hide them at 3.28 s.
        StartCoroutine(displayDices(ResultDelayScale * timeDisplayDice, true));
        StartCoroutine(displayDices(RevealDelayScale * timeDisplayDice, false));
    }

    /// <summary>
    /// Needs at least three images in spriteDices.
    /// </summary>
    public void SetDiceSprites(string d1, string d2, string d3){
		LoadAssetBundle.LoadSpriteToImage(spriteDices [0], "dice", d1, null, null);
		LoadAssetBundle.LoadSpriteToImage(spriteDices [1], "dice", d2, null, null);
		LoadAssetBundle.LoadSpriteToImage(spriteDices [2], "dice", d3, null, null);
    }
    public void SetDiceActive(bool isShow)
    {
        for (int i = 0; i < objDices.Length; i++)
        {
            objDices[i].SetActive(isShow);
        }
    }
    /// <summary>
    /// The parameter shadows the field of the same name.
    /// </summary>
    IEnumerator displayDices(float timeDisplayDice, bool isShow)
    {
        yield return new WaitForSeconds(timeDisplayDice);
        SetDiceActive(isShow);
    }
}
