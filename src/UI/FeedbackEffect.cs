/*
 * Shows short-lived visual feedback effects and removes them afterwards. The nested factory
 * instantiates the prefab that ResourceManager returns for a FeedbackType, scales it by its
 * distance from the player, and starts ShowAndDestroy on the new instance. ShowAndDestroy plays
 * the particle system after a delay and destroys the instance 2.51 s later. CreateInWorld instead
 * spawns an effect prefab as a child of this object, then destroys this object, and the child with
 * it, after the same time.
 */
using System.Collections;
using UnityEngine;
using Zenject;
using Flutter.Enums;
using Flutter.Managers;
using Flutter.Objects;

namespace Flutter.UI
{
    //This class creates an instance of the prefab then destoys it 
    public class FeedbackEffect : MonoBehaviour
    {
        private const float FadeTime = 2.5f;

        //creates an effect at selected location after a provided delay and scale
        public void CreateInWorld(GameObject effect, Vector3 location, float delay, float scale)
        {
            StartCoroutine(ShowFeedbackEffect(effect, delay, location, scale));
        }

        private IEnumerator ShowFeedbackEffect(GameObject effect, float delay, Vector3 location, float scale)
        {
            yield return new WaitForSeconds(delay);

            transform.position = location; //so we can see where its gonna be 
            // Parenting to this transform makes the effect follow the uniform scale set next and
            // go away when this object is destroyed.
            GameObject feedbackEffect = Instantiate(effect, location, Quaternion.identity, transform);

            transform.localScale = new Vector3(scale, scale, scale);

            yield return new WaitForSeconds(FadeTime + 0.01f);
            Destroy(gameObject);
        }

        protected IEnumerator ShowAndDestroy(float startDelay)
        {
            // The particle system must sit on the same object as this component.
            ParticleSystem particleSystem = transform.GetComponent<ParticleSystem>();

            yield return new WaitForSeconds(startDelay);
            particleSystem.Play();

            yield return new WaitForSeconds(FadeTime + 0.01f);
            Destroy(gameObject);
        }

        public class Factory : Factory<FeedbackEffect>
        {
            private ResourceManager _resourceManager;
            private PlayerRoot _player;
            
            [Inject]
            private void Initialise(ResourceManager resourceManager, PlayerRoot player)
            {
                _resourceManager = resourceManager;
                _player = player;
            }

            public FeedbackEffect Create(Vector3 position, float delay, FeedbackType feedbackType)
            {
                var feedbackEffect = Instantiate(_resourceManager.GetFeedbackEffect(feedbackType), position,
                    Quaternion.identity);

                // Scale grows linearly with distance: an effect 4 units from the player gets scale
                // 3.
                float distFromPlayer = (position - _player.transform.position).magnitude;
                float scale = distFromPlayer * .75f;
                feedbackEffect.transform.localScale = Vector3.one * scale;
                
                var feedbackController = feedbackEffect.GetComponent<FeedbackEffect>();
                // The coroutine runs on the new instance, so its lifetime is tied to that object.
                feedbackController.StartCoroutine(feedbackController.ShowAndDestroy(delay));

                return feedbackController;
            }
        }
    }
}
