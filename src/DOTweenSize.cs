/*
 * Tweens a RectTransform's sizeDelta linearly between FromSize and ToSize, forward or in reverse,
 * on unscaled time; isTweening is public, so other code can read or set the busy flag.
 */
using UnityEngine;
using DG.Tweening;

public class DOTweenSize : MonoBehaviour, ITweenPlayable
{
    public RectTransform transf;
    public bool IsSetFromValue;
    public Vector2 FromSize;
    public Vector2 ToSize;
    public float Duration;

    public bool isTweening = false;

    private void Awake()
    {
        if (transf == null)
            transf = this.GetComponent<RectTransform>();
    }

    public void ResetState()
    {
    }

    /// <summary>
    /// Returns at once while a tween is running; the flag is cleared only in the completion
    /// callback.
    /// </summary>
    public void PlayForward()
    {
        if (isTweening)
            return;

        isTweening = true;

        if (IsSetFromValue)
            transf.sizeDelta = FromSize;

        transf.DOSizeDelta(ToSize, Duration).SetUpdate(true).SetEase(Ease.Linear).OnComplete(() => {
            isTweening = false;
        });
    }

    public void PlayReverse()
    {
        if (isTweening)
            return;

        isTweening = true;

        // Reverse snaps to ToSize first, then tweens back to FromSize.
        if (IsSetFromValue)
            transf.sizeDelta = ToSize;

        transf.DOSizeDelta(FromSize, Duration).SetUpdate(true).SetEase(Ease.Linear).OnComplete(() => {
            isTweening = false;
        });
    }
}
