/*
 * Keeps the scene's attraction objects, filled from its active descendants at Start plus any
 * registered later, and finds the nearest usable one for a butterfly type.
 */
using System.Collections.Generic;
using System.Linq;
using Flutter.Data;
using UnityEngine;

namespace Flutter.Objects
{
    public class AttractionObjectsRoot : MonoBehaviour
    {
        private IList<AttractionObject> _attractionObjects = new List<AttractionObject>();

        private void Start()
        {
            // Passing false skips inactive children, so they are only added if they register
            // themselves later.
            foreach (var attractionObject in GetComponentsInChildren<AttractionObject>(false))
            {
                _attractionObjects.Add(attractionObject);
            }
        }

        public AttractionObject GetNearestAttractionObject(ButterflyData butterflyType, Vector3 searchPosition, AttractionObject excludeObject = null)
        {
            AttractionObject attractionObject = null;
            // Compared against squared distance, so only objects within about 31.6 units (√1000)
            // qualify. The method returns null when none passes the filters.
            var distance = 1000f;

            foreach (var i in _attractionObjects.Where(i => i.IsAttracting))
            {
                // exclude provided object
                if (excludeObject == i)
                {
                    continue;
                }

                if (i.IsAvailable == false)
                {
                    continue;
                }

                // test if the butterfly likes the attraction object, ignoring ones it doesn;t
                if (butterflyType.IsAttractedToObject(i.AttractionName) == false)
                {
                    continue;
                }

                // we have a valid attraction
                var testDistance = (searchPosition - i.transform.position).sqrMagnitude;
                if (testDistance < distance)
                {
                    distance = testDistance;
                    attractionObject = i;
                }
            }

            return attractionObject;
        }

        public void RegisterAttractionObject(AttractionObject attractionObject)
        {
            _attractionObjects.Add(attractionObject);
        }
    }
}
