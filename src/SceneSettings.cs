/*
 * Holds per-scene references, such as the quest fireplace and the quest root transforms, assigned
 * in the inspector. MainInstaller binds this component as a single instance so other classes can
 * inject it.
 */
using UnityEngine;

namespace Flutter
{
    public class SceneSettings : MonoBehaviour
    {
        public Objects.Custom.Fireplace MissionFireplaceBuilder;
        public Transform QuestsRootNode;
        public Transform QuestFirstButterflyRoot;
        public Transform QuestSecondButterflyRoot;
    }
}
