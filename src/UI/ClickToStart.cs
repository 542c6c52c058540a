/*
 * Hides itself at startup and turns back on when SceneChangeHelper raises OnSceneLoaded.
 */
using UnityEngine;
using Flutter.Utilities;
namespace Flutter.UI
{
    public class ClickToStart : MonoBehaviour
    {
        SceneChangeHelper _sceneChangeHelper;
        private void Start ()
        {
            _sceneChangeHelper = FindObjectOfType<SceneChangeHelper>();
            _sceneChangeHelper.OnSceneLoaded += new SceneChangeHelper.SceneLoaded(DisplayClickToStart);

            // Deactivated after subscribing, so the handler stays registered and can turn the
            // object on again.
            gameObject.SetActive(false);
        }

        void DisplayClickToStart()
        {
            gameObject.SetActive(true);
        }
        
    }
}
