/*
 * Pauses the battle for the pause window. Attacks are blocked, the paused cell is held and the UI
 * fades out; the window opens after 0.3 seconds. The coroutine waits for the window's result, and
 * only a true result fades the UI back in. The pause handle and the attack block are released at
 * the very end, so both last until the window answers.
 */
using System.Collections;

namespace Actions
{
    public class PauseGame : SingletonAction
    {
        public PauseGame()
        {
        }

        public override bool timeBlocking { get { return true; } }
        public override bool tickBlocking { get { return true; } }
        public override bool sequential { get { return true; } }

        public override IEnumerator ApplyCoro(InstanceController ic)
        {
            InputController.instance.blockAttacks = true;
            var pause = ic.paused.AffectUnsafe(true);
            ic.hud.ShowUIFade(false);
            yield return ic.view.GetWait(0.3f);
            PauseWindow.Show();

            bool windowResult = false;
            // The lambda stores the window's answer in windowResult, which the check below reads.
            yield return new WaitForStreamEvent<bool>(PauseWindow.inst.result, result => windowResult = result);

            // We need to show UI only if result is true
            if (windowResult)
            {
                yield return ic.view.GetWait(0.4f);
                ic.hud.ShowUIFade(true);
                yield return ic.view.GetWait(0.5f);
            }

            pause.Dispose();
            InputController.instance.blockAttacks = false;
        }
    }
}
