// Stand-in for the monoflow MPMP media player: plays nothing; reports the play state and position the host sets.
using UnityEngine;

namespace monoflow
{
    public class MPMP : MonoBehaviour
    {
        // Host-facing: set by the host to simulate playback.
        public bool Playing;
        public double CurrentPosition;

        public bool IsPlaying()
        {
            return Playing;
        }

        public double GetCurrentPosition()
        {
            return CurrentPosition;
        }
    }
}
