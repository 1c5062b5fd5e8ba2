/*
 * A table chip that registers with the shared BetChipInTable pool on Start, unregisters on
 * destroy, and asks the pool to take it back after a delay.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class ChipPoker : MonoBehaviour
{
    public int index;
    /// <summary>
    /// GatherBetsRoutine moves only chips with this set and clears it once a chip is on the table.
    /// </summary>
    public bool inHand = true;

    void Start()
    {
        BetChipInTable.instance.RegisterActiveChip(this);
    }

    public void ReturnToPoolAfter(float waitTime)
    {
        BetChipInTable.instance.ReturnChipAfterDelay(this, waitTime);
    }

    private void OnDestroy()
    {
        BetChipInTable.instance.UnregisterChip(this);
    }

    public void MoveToPosition(Vector2 pos, float time = 0.5f, UnityAction onCompleteAnim = null)
    {
        // pos is treated as a world point and turned into this chip's parent space before the local
        // move.
        Vector2 targetPos = transform.parent != null ? (Vector2)transform.parent.InverseTransformPoint(pos) : pos;

        // The callback, if any, runs once the tween finishes.
        transform.DOLocalMove(targetPos, time).OnComplete(() =>
        {
            if (onCompleteAnim != null)
            {
                onCompleteAnim();
            }

        });
    }
}
