/*
 * Slides a transform in from x = -1500 and back out to that point, with snapping on. When a tween
 * finishes, OnShown or OnHidden is called if it has been assigned.
 */
using UnityEngine;
using DG.Tweening;

public class SlideInTween : TweenTransitionBase
{
    public Ease HideEase {get; set;}
    public Ease ShowEase { get; set; }
    public bool UseAnchors {get; set;}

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
        changedObjet.localScale = Vector3.one;

        if (UseAnchors)
        {
            // Only x jumps to -1500 and y is kept, so the tween moves x alone: (200, 50) starts at
            // (-1500, 50) and ends at (0, 50).
            changedObjet.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1500, changedObjet.GetComponent<RectTransform>().anchoredPosition.y);
            changedObjet.GetComponent<RectTransform>().DOAnchorPosX(0, animationDuration, true).SetEase(ShowEase).OnComplete(OnInAnimationComplete);
        }
        else
        {
            // In this branch the tween targets the local origin, so y and z also move to 0 while x
            // slides in.
            changedObjet.localPosition = new Vector2(-1500, changedObjet.localPosition.y);
            changedObjet.DOLocalMove(new Vector3(0f, 0f, 0f), animationDuration, true).SetEase(ShowEase).OnComplete(OnInAnimationComplete);
        }
    }

    void OnInAnimationComplete()
    {
        if (OnShown != null)
            OnShown();
    }

    public void Hide(Transform changedObjet, float animationDuration)
    {
        // Hide always uses anchored x, whatever UseAnchors is set to, so the object must have a
        // RectTransform.
        changedObjet.GetComponent<RectTransform>().DOAnchorPosX(-1500, animationDuration, true).SetEase(HideEase).OnComplete(OnOutAnimationComplete);
    }

    void OnOutAnimationComplete()
    {
        if (OnHidden != null)
            OnHidden();
    }
}
