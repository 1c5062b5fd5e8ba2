/*
 * Plays a linear scale tween between FromScale and ToScale on a target transform, forward or in
 * reverse, on unscaled time, and ignores new requests while a tween is still running.
 */
using UnityEngine;
using DG.Tweening;

public class DOTweenScale : MonoBehaviour, ITweenPlayable
{
	public Transform transf;
	public bool IsSetFromValue;
	public Vector3 FromScale;
	public Vector3 ToScale;
	public float Duration;

    private bool isTweening = false;

	/// <summary>
	/// Uses this object's own transform when no target is assigned.
	/// </summary>
	private void Awake ()
	{
		if (transf == null)
			transf = this.transform;
	}

	public void PlayForward ()
	{
        if (isTweening)
            return;

        isTweening = true;

		// Without IsSetFromValue the tween starts from whatever scale the object has at that
		// moment.
		if (IsSetFromValue)
			transf.localScale = FromScale;

		transf.DOScale (ToScale, Duration).SetUpdate (true).SetEase (Ease.Linear).OnComplete (() => {
			isTweening = false;
		});
	}

	public void PlayReverse ()
	{
        if (isTweening)
            return;

        isTweening = true;

		if (IsSetFromValue)
			transf.localScale = ToScale;

		transf.DOScale (FromScale, Duration).SetUpdate (true).SetEase (Ease.Linear).OnComplete (() => {
            isTweening = false;
        });
	}
}
