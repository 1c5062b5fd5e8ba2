/*
 * Coroutine helpers, written as extension methods on any object, that either wait a fixed number
 * of seconds or poll a WaitNotify flag until it turns true.
 */
using UnityEngine;
using System.Collections;

namespace Us.Mobile.CoreBase.Extention
{
    public static class WaitEx
    {
        public static IEnumerator WaitForSeconds(this object controller, float seconds)
        {
            yield return new WaitForSeconds(seconds);
        }

        public static IEnumerator WaitUntilNotify(this object controller, WaitNotify notify)
        {
            // The flag is checked every 0.5 seconds, so the caller may resume up to half a second
            // after it is set, plus one end-of-frame wait.
            while (notify.FinishWait == false)
            {
                yield return new WaitForSeconds(0.5f);
            }
            yield return new WaitForEndOfFrame();
        }

        public static IEnumerator WaitUntilNotify(this object controller, WaitNotify notify, float interval)
        {
            while (notify.FinishWait == false)
            {
                yield return new WaitForSeconds(interval);
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
