/*
 * Turns particles on or off for every GodRayParticleObject under this object, in edit mode as
 * well.
 */
using Flutter.Objects.Custom;
using UnityEngine;

namespace Flutter.Managers
{
    [ExecuteInEditMode]
    public class GodRayParticleManager : MonoBehaviour
    {
        private GodRayParticleObject[] _godRays;
        
        public void EnableGodRays(bool enable)
        {
            // Children are looked up once and cached, so god rays added after the first call are
            // not reached.
            if (_godRays == null)
            {
                _godRays = GetComponentsInChildren<GodRayParticleObject>();
            }
            
            foreach (var rays in _godRays)
            {
                rays.EnableParticles(enable);
            }
        }
    }
}
