/*
 * Moves a transform between HiddenPosition and ShownPosition, using the anchored position of its
 * RectTransform when UseAnchors is set and its local position otherwise. Show first snaps the
 * object to the hidden point and then tweens it to the shown one. Hide tweens from wherever the
 * object currently is back to the hidden point. When a tween finishes, OnShown or OnHidden is
 * called if it has been assigned.
 */
using UnityEngine;
using DG.Tweening;

public class PositionTween : TweenTransitionBase
{
    public Ease HideEase {get; set;}
    public Ease ShowEase { get; set; }
    public bool UseAnchors {get; set;}

    public Vector2 HiddenPosition;
    public Vector2 ShownPosition;

    /// <summary>
    /// The first argument becomes the hidden position and the second the shown one.
    /// </summary>
    public PositionTween(Vector2 defaultPositionVar, Vector2 startPositionVar)
    {
        this.HiddenPosition = defaultPositionVar;
        this.ShownPosition = startPositionVar;
    }

    public UnityEngine.Events.UnityAction OnShown
    {
        get;
        set;
    }

    public UnityEngine.Events.UnityAction OnHidden
    {
        get;
        set;
    }

    public void Show(Transform changedObjet, float animationDuration)
    {
        // Scale is set to one before moving, whatever it was before.
        changedObjet.localScale = Vector3.one;

        if (UseAnchors)
        {
            changedObjet.GetComponent<RectTransform>().anchoredPosition = HiddenPosition;
            // The snapping flag rounds positions to whole units, so a tween from hidden (0, -800)
            // to shown (0, 0) ends exactly at (0, 0).
            changedObjet.GetComponent<RectTransform>().DOAnchorPos(this.ShownPosition, animationDuration, true).SetEase(ShowEase).OnComplete(OnInAnimationComplete);
        }
        else
        {
            changedObjet.localPosition = HiddenPosition;
            changedObjet.DOLocalMove(this.ShownPosition, animationDuration, true).SetEase(ShowEase).OnComplete(OnInAnimationComplete);
        }
    }

    void OnInAnimationComplete()
    {
        if (OnShown != null)
            OnShown();
    }

    public void Hide(Transform changedObjet, float animationDuration)
    {
        // Hide tweens in anchored coordinates when UseAnchors is set, otherwise in local ones.
        if (UseAnchors)
            changedObjet.GetComponent<RectTransform>().DOAnchorPos(HiddenPosition, animationDuration, true).SetEase(HideEase).OnComplete(OnOutAnimationComplete);
        else
            changedObjet.DOLocalMove(HiddenPosition, animationDuration, true).SetEase(HideEase).OnComplete(OnOutAnimationComplete);
    }

    void OnOutAnimationComplete()
    {
        if (OnHidden != null)
            OnHidden();
    }
}
