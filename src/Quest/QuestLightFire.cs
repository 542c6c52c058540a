/*
 * Lights the mission fireplace. Activation makes the fireplace clickable, completion is read from
 * whether its fire is burning, and completing the quest adds one extra BlueMorpho butterfly at a
 * fixed pose.
 */
using Flutter.Data;
using Flutter.Extensions;
using Flutter.Managers;
using Flutter.Objects.Custom;
using Flutter.UI;
using UnityEngine;

namespace Flutter.Quest
{
    public class QuestLightFire : QuestNode
    {
        #region fields
        Fireplace _fireplace;
        ButterflyManager _butterflyManager;

        #endregion

        #region public API
        public QuestLightFire(string id, int day, SceneSettings sceneSettings, ButterflyManager butterflyManager) : base(id, day)
        {
            ID = id;
            // May be null if the scene settings have no fireplace. In that case OnActive does
            // nothing and CheckCompleted stays false.
            _fireplace = sceneSettings.MissionFireplaceBuilder;
            _butterflyManager = butterflyManager;
        }

        public override void OnInit()
        {
            
        }

        public override void OnActive()
        {
            if (_fireplace != null)
            {
                _fireplace.EnableClick(true);
            }
        }

        public override bool CheckCompleted()
        {
            return _fireplace != null && _fireplace.IsFireBurning;
        }

        public override void OnComplete()
        {
            AddExtraButterfly();
        }

        private void AddExtraButterfly()
        {
            ButterflyInstance butterfly = _butterflyManager.AddButterfly("BlueMorpho");
            // Fixed world position. The rotation is only about the z axis, by -35.98 degrees.
            butterfly.Controller.transform.position = new Vector3(9.17f, 1.435f, 13.97f);
            butterfly.Controller.transform.rotation = Quaternion.Euler(0, 0, -35.98f);
        }
        #endregion

    }
}
