// Stand-in for FMOD (the audio engine's core types): call results and 3D attributes. Written from what the game's scripts call.
using UnityEngine;

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_INVALID_HANDLE
    }

    public struct ATTRIBUTES_3D
    {
        public Vector3 position;
    }
}
