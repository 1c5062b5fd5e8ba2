/*
 * Mutable flag object; setting FinishWait to true ends the polling in WaitEx.WaitUntilNotify.
 */
namespace Us.Mobile.CoreBase
{
    public sealed class WaitNotify
    {
        public bool FinishWait;
    }

}
