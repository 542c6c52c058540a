// Stand-in for FMODUnity: creating event instances and turning positions into 3D attributes. Written from what the game's scripts call.
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    public static class RuntimeManager
    {
        public static EventInstance CreateInstance(string path)
        {
            return new EventInstance(path);
        }
    }

    public static class RuntimeUtils
    {
        public static ATTRIBUTES_3D To3DAttributes(this Vector3 position)
        {
            return new ATTRIBUTES_3D { position = position };
        }
    }
}
