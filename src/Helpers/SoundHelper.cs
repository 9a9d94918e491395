/*
 * Plays the system Beep sound as a short audible alert.
 */
using System.Media;

namespace Mivivik.Helpers
{
    public static class SoundHelper
    {
        public static void ExclamationBeep() {
            SystemSounds.Beep.Play();
        }
    }
}
