using UnityEngine;

namespace TellaDor.Services
{
    /// <summary>
    /// Wait tokens for the routines of the CoroutineService: the time at which the routine goes on.
    /// </summary>
    public static class CoroutineUtils
    {
        public static float WaitForSeconds(float seconds)
        {
            return Time.time + seconds;
        }

        public static float WaitForTheNextFrame()
        {
            return float.NegativeInfinity;
        }
    }
}
