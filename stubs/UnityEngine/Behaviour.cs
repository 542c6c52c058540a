// Stand-in for Unity (UnityEngine): Behaviour - a component that can be enabled and disabled. Written from what the game's scripts call.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool EnabledField = true;

        public bool enabled
        {
            get => EnabledField;
            set
            {
                if (EnabledField != value)
                {
                    EnabledField = value;
                    if (this is MonoBehaviour behaviour)
                    {
                        Engine.EnabledChanged(behaviour);
                    }
                }
            }
        }

        public bool isActiveAndEnabled => EnabledField && GameObjectField != null && GameObjectField.activeInHierarchy;
    }
}
