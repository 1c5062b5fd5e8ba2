using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// How a panel moves in and out; OnShown and OnHidden run when the move ends.
/// </summary>
public interface TweenTransitionBase
{
    Ease ShowEase { get; set; }
    Ease HideEase { get; set; }
    UnityAction OnShown { get; set; }
    UnityAction OnHidden { get; set; }
    void Show(Transform changedObjet, float animationDuration);
    void Hide(Transform changedObjet, float animationDuration);
}
