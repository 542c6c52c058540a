/*
 * Makes a mesh object a place where butterflies can land and hands out landing spots. Landing
 * spots are either child transforms whose names contain "LandingPoint", tracked per butterfly in a
 * dictionary keyed by transform instance ID, or, in FullSurfaceAttraction mode, random mesh
 * vertices whose world normal points upward. RegisterAttraction and RemoveAttraction keep a landed
 * count that IsAvailable compares with MaxSupportedButterflies. On injection the object adds
 * itself to AttractionObjectsRoot unless it is a direct child of it.
 */
using System.Collections.Generic;
using System.Linq;
using Flutter.Characters.Butterfly;
using Flutter.Extensions;
using UnityEngine;
using Zenject;

namespace Flutter.Objects
{
    [RequireComponent(typeof(MeshCollider))]
    public class AttractionObject : MonoBehaviour
    {
        public string AttractionName;

        public Vector3 CenterOfMassOffset;
        private Vector3 _centerOfMass;

        /// <summary>
        /// Cached value, refreshed only by UpdatePositionDetails, so after moving the object that
        /// method must be called again.
        /// </summary>
        public Vector3 CenterOfMass => _centerOfMass;
        public bool IsAttracting = true;

        public bool FullSurfaceAttraction;

        public float HoverTime;
        public float GiveUpTime;

        /// <summary>
        /// With the default 4 it is true while 0–3 butterflies are registered and false at 4.
        /// </summary>
        public bool IsAvailable => _currentLandedButterflies < MaxSupportedButterflies;

        private int _currentLandedButterflies;

        private Mesh _mesh;
        private Vector3[] _baseVertices;
        private Vector3[] _baseNormals;
        private int _vertexLength;

        public int MaxSupportedButterflies = 4;

        private IList<Transform> _landingPoints = new List<Transform>();
        /// <summary>
        /// Maps a landing transform's instance ID to the butterfly using it. GetEmptyLandingPoint
        /// treats an entry whose butterfly is null or destroyed as free.
        /// </summary>
        private Dictionary<int, ButterflyController> _occupiedLandingPoints = new Dictionary<int, ButterflyController>();

        [Inject]
        private void Initialise(AttractionObjectsRoot attractionRoot)
        {
            // Direct children of the root are skipped here, leaving them to the root's own child
            // scan.
            if (transform.parent != attractionRoot.transform)
            {
                attractionRoot.RegisterAttractionObject(this);
            }
        }

        private void Start()
        {
            // Runs before the mesh caching so that a fallback to FullSurfaceAttraction inside it
            // also gets vertices and normals cached.
            UpdateLandingPoints();
            if (FullSurfaceAttraction)
            {
                Debug.LogFormat(@"<color=red>Attraction object running in slow FullSurfaceAttraction mode:{0}</color>", name);
                // Local-space vertices and normals are cached once, and GetRandomVertex transforms
                // them on each call.
                _mesh = GetComponent<MeshFilter>().mesh;
                _baseVertices = _mesh.vertices;
                _baseNormals = _mesh.normals;
                _vertexLength = _baseVertices.Length;
            }

            UpdatePositionDetails();
        }

        public void UpdatePositionDetails()
        {
            _centerOfMass = transform.position + CenterOfMassOffset;
        }

        public void UpdateLandingPoints()
        {
            // Only direct children are scanned, by name. With none found the object permanently
            // switches to surface mode. If this happens on a later call, after Start, there is no
            // cached mesh and GetRandomVertex logs an error and returns Vector3.zero.
            if (FullSurfaceAttraction == false)
            {
                _landingPoints.Clear();

                for (var i = 0; i < transform.childCount; i++)
                {
                    var child = transform.GetChild(i);
                    if (child.name.Contains("LandingPoint"))
                    {
                        _landingPoints.Add(child);
                    }
                }

                if (_landingPoints.Any() == false)
                {
                    Debug.LogWarningFormat("AttractionObject({0}) cannot find any LandingPoint child nodes. Setting FullSurfaceAttraction=True", name);
                    FullSurfaceAttraction = true;
                }
                else if (_landingPoints.Count < MaxSupportedButterflies)
                {
                    Debug.LogWarningFormat(this, "AttractionObject({0}) doesn't have enough LandingPoints to support {1} butterflies. Errors will occur.", name, MaxSupportedButterflies);
                }
            }
        }

        public void RegisterAttraction(ButterflyController butterfly)
        {
            // Counted before any spot is found, whether or not IsAvailable was true.
            _currentLandedButterflies++;

            if (FullSurfaceAttraction == false)
            {
                var landingTransform = GetEmptyLandingPoint();
                if (landingTransform != null)
                {
                    _occupiedLandingPoints[landingTransform.GetInstanceID()] = butterfly;
                    butterfly.AI.SetAttractionLandingTransform(landingTransform);
                    return;
                }
            }

            // Reached in surface mode or when every landing point is taken.
            butterfly.AI.SetAttractionLandingPosition(GetLandingPoint());
        }

        public void RemoveAttraction(ButterflyController butterfly)
        {
            // Clamped so extra removals cannot push the count below zero.
            _currentLandedButterflies--;
            if (_currentLandedButterflies < 0)
            {
                _currentLandedButterflies = 0;
            }

            if (_occupiedLandingPoints.ContainsValue(butterfly))
            {
                // Removes the first entry held by this butterfly, found by a linear scan of the
                // values.
                var key = _occupiedLandingPoints.First(i => i.Value == butterfly).Key;
                _occupiedLandingPoints.Remove(key);
            }
        }

        private Vector3 GetLandingPoint()
        {
            if (FullSurfaceAttraction)
            {
                return GetRandomVertex();
            }

            var landingTransform = GetEmptyLandingPoint();
            if (landingTransform != null)
            {
                return landingTransform.position;
            }

            Debug.LogWarningFormat("AttractionObject({0}) attempt to get LandingPoint but no points were available.  Returning random point", name);
            return GetRandomVertex();
        }

        private Transform GetEmptyLandingPoint()
        {
            ButterflyController occupyingButterfly = null;

            // walk the landing points in random order
            foreach (var landingTransform in _landingPoints.Shuffle())
            {
                var transformId = landingTransform.GetInstanceID();

                // if the dictionary has an entry for the landingPoint
                if (_occupiedLandingPoints.TryGetValue(transformId, out occupyingButterfly))
                {
                    //.. and the landing point isn't being used (the butterfly has left)
                    if (occupyingButterfly == null)
                    {
                        // ok - we can re-use this landing point
                        return landingTransform;
                    }
                }
                else
                {
                    // nothing is occupying, use this point
                    return landingTransform;
                }
            }

            return null;
        }

        private Vector3 GetRandomVertex()
        {
            try
            {
                if (_baseNormals != null)
                {
                    // Draws indices at random until a vertex's rotated normal has y >= 0. The
                    // position applies the rotation and position but not the scale.
                    while (true)
                    {
                        var index = Random.Range(0, _vertexLength);
                        var normal = transform.rotation * _baseNormals[index];
                        if (normal.y >= 0)
                        {
                            var vertex = transform.position + (transform.rotation * _baseVertices[index]);
                            return vertex;
                        }
                    }
                }
                else
                {
                    Debug.LogErrorFormat("Error Getting Random Vertex for AttractionObject {0} - Object not initialised", name);
                    return Vector3.zero;
                }
            }
            catch (System.Exception)
            {
                Debug.LogFormat("Error Getting Random Vertex for AttractionObject {0}", name);
                // The object name is logged and the original exception is rethrown unchanged.
                throw;
            }
        }
    }
}
