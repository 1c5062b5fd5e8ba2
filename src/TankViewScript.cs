/*
 * Plays a one-shot firing animation: after waiting until end of frame, it shows the Spine
 * skeleton, turns this view toward the anchor, and, on completion, hides the skeleton and runs the
 * optional callback.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Spine.Unity;
using UnityEngine.Events;

public class TankViewScript : MonoBehaviour
{
    [SerializeField] SkeletonGraphic tank_ske;
    public void StartFire(Transform anchor, UnityAction out_action)
    {
        StartCoroutine(FireAnim(anchor, out_action));
    }
    IEnumerator FireAnim(Transform anchor, UnityAction out_action)
    {
        yield return new WaitForEndOfFrame();
        tank_ske.gameObject.SetActive(true);
        Vector3 _anchor = anchor.transform.position;
        Vector3 _give_anchor = this.transform.position;
        // The angle runs from this view to the anchor in degrees; an anchor offset of (1, 1) gives
        // 45.
        float _angle = Mathf.Atan2(_anchor.y - _give_anchor.y,
            _anchor.x - _give_anchor.x) * Mathf.Rad2Deg;

        this.transform.DORotate(new Vector3(0, 0, _angle), 0.1f);
        // Because the animation does not loop, Complete fires once at its end.
        tank_ske.AnimationState.SetAnimation(0, "thang", loop: false).Complete += a =>
        {
            tank_ske.gameObject.SetActive(false);
            if (out_action != null)
            {
                out_action.Invoke();
            }
        };
    }
}
