/*
 * Gates input through the static canInput flag: DisableInputForDelay clears it and schedules a
 * re-enable, while EnableInput cancels any pending re-enable and sets the flag directly.
 */
using UnityEngine;

namespace LannoLin.Controllers
{
    public class InputController : Singleton<InputController>
    {
        public static bool canInput = true;

        public void DisableInputForDelay(float delay = 0.5f)
        {
            canInput = false;
            // Restarts the timer instead of stacking re-enables.
            CancelInvoke("ReEnableInput");
            Invoke("ReEnableInput", delay);
        }

        public void EnableInput(bool status = true)
        {
            CancelInvoke("ReEnableInput");
            canInput = status;
        }

        void ReEnableInput()
        {
            canInput = true;
        }
    }
}
