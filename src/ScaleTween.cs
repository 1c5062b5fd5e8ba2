/*
 * Shows a transform by growing it from zero to unit scale and hides it by shrinking it back to
 * zero, both on unscaled time. When a tween finishes, OnShown or OnHidden is called if it has been
 * assigned.
 */
using UnityEngine;
using DG.Tweening;

public class ScaleTween : TweenTransitionBase
{
    public Ease HideEase {get; set;}
    public Ease ShowEase { get; set; }
    public bool IsAnimated {get; set;}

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
        // Rebuilding the position through a Vector2 keeps x and y but sets local z to 0, so (5, 3,
        // 2) becomes (5, 3, 0).
        changedObjet.localPosition = new Vector2(changedObjet.localPosition.x, changedObjet.localPosition.y);
        changedObjet.localScale = Vector3.zero;
        changedObjet.DOScale(Vector3.one, animationDuration).SetEase(ShowEase).SetUpdate(true).OnComplete(OnInAnimationComplete);
    }

    void OnInAnimationComplete()
    {
        if (OnShown != null)
            OnShown();
    }

    public void Hide(Transform changedObjet, float animationDuration)
    {
        // Hide starts from the current scale, so a partly shown object shrinks from where it is.
        changedObjet.DOScale(Vector3.zero, animationDuration).SetEase(HideEase).SetUpdate(true).OnComplete(OnOutAnimationComplete);
    }

    void OnOutAnimationComplete()
    {
        if (OnHidden != null)
            OnHidden();
    }
}
