/*
 * Loads assets from Unity Resources folders and returns them by name. Journal sprites, context
 * icons, skyboxes, the teleport icon and feedback effect prefabs are loaded in Initialise.
 * Butterfly materials and UI sprites are loaded on their first request. Journal IDs containing
 * "SavedImage" are served from WorldData's main camera data instead. Name lookups return null when
 * no asset matches.
 */
using System.Linq;
using Flutter.Data;
using Flutter.Enums;
using UnityEngine;
using Zenject;
using System.Collections.Generic;

namespace Flutter.Managers
{
    public class ResourceManager
    {
        private IList<Material> _butterflyMaterials;
        private IList<Sprite> _journalSprites;
        private IList<Sprite> _contextSprites;
        private IList<Cubemap> _cubeMaps;
        private IList<Sprite> _UIsprites;
        private IList<GameObject> _feedbackEffects;
        private Sprite _feetSprite;
        private WorldData _worldData;
        /// <summary>
        /// This count is cached from the loaded context icons and bounds the enum index in
        /// GetContextSprite.
        /// </summary>
        private int _contextSpriteCount;

        public ResourceManager() : base()
        {
           
        }

        ///<remarks>This initialisation process is important for proper scene transitions. Careless replacement may cause strange behaviour.</remarks>
        [Inject]
        public void Initialise(WorldData worldData)
        {
            //load all sprites within the Folder.
            _journalSprites = Resources.LoadAll<Sprite>("Sprites/Flutterpedia").ToList();
            _contextSprites = Resources.LoadAll<Sprite>("Icons/ContextIcons");
            _contextSpriteCount = _contextSprites.Count;
            _cubeMaps = Resources.LoadAll<Cubemap>("Skybox Textures").ToList();
            _feetSprite = Resources.Load<Sprite>("Icons/TeleportIcon");
            _feedbackEffects = Resources.LoadAll<GameObject>("FeedbackEffects").ToList();
            _worldData = worldData;
        }

        /// <summary>
        /// Returns a new array, so callers can't change the stored list through it.
        /// </summary>
        public Sprite[] GetContextSprites()
        {
            return _contextSprites.ToArray();
        }

        /// <summary>
        /// Maps each feedback type to a prefab by a fixed name. Other types, or a missing prefab,
        /// give null.
        /// </summary>
        public GameObject GetFeedbackEffect(FeedbackType discoveryType)
        {
            switch(discoveryType)
            {
                case FeedbackType.Friendship:
                    return _feedbackEffects.FirstOrDefault(i => i.name == "Friendship_feedback");
                case FeedbackType.JournalEntry:
                    return _feedbackEffects.FirstOrDefault(i => i.name == "Journal_feedback");
                case FeedbackType.NewSpecies:
                    return _feedbackEffects.FirstOrDefault(i => i.name == "Newspecies_feedback");
            }

            return null;
        }

        /// <summary>
        /// The first call loads every butterfly material, and later calls reuse that list.
        /// </summary>
        public Material GetButterflyMaterial(string materialName)
        {
            if (_butterflyMaterials == null)
            {
                _butterflyMaterials = Resources.LoadAll<Material>("Materials/Butterflies").ToList();
            }
            return _butterflyMaterials.FirstOrDefault(i => i.name == materialName);
        }

        public Sprite GetUISprite(string spriteID)
        {
            if (_UIsprites == null)
            {
                _UIsprites = Resources.LoadAll<Sprite>("Sprites/UI").ToList();
            }
            return _UIsprites.FirstOrDefault(i => i.name == spriteID);
        }

        /// <summary>
        /// Saved photos are stored by the camera data rather than in Resources, so IDs containing
        /// "SavedImage" bypass the journal sprite list.
        /// </summary>
        public Sprite GetJournalSprite(string spriteID)
        {
            if (spriteID.Contains("SavedImage"))
            {
                return _worldData.MainCameraData.GetSpriteByID(spriteID);
            }

            return _journalSprites.FirstOrDefault(i => i.name == spriteID);
        }

        public Sprite GetContextSprite(UIPointerType contextSprite)
        {
            // The enum value is a position in load order: a value of 2 gives the third icon.
            // Values at or above the count give null.
            var index = (int)contextSprite;
            if (_contextSpriteCount > index)
            {
                return _contextSprites[index];
            }

            return null;
        }

        public Sprite GetTeleportSprite()
        {
            return _feetSprite;
        }

        public Cubemap GetSkybox(string cubemapName)
        {
            return _cubeMaps.FirstOrDefault(i => i.name == cubemapName);
        }
    }
}
