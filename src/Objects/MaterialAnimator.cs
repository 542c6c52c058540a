/*
 * Scrolls the renderer's main texture every frame by AnimationTranslationSpeed times the frame
 * time, so the speed is in texture units per second.
 */
using UnityEngine;
using Flutter.Enums;

public class MaterialAnimator : MonoBehaviour
{
    private Material _mainTexture;
    private int _mainTexID;
	public Vector2 AnimationTranslationSpeed;
    
    private void Start()
    {
        _mainTexture = GetComponent<Renderer>().material;
        _mainTexID = Shader.PropertyToID("_MainTex");
    }
    
    private void Update()
	{
        // With a speed of (0.5, 0) at 60 frames per second, the offset moves by about 0.0083 each
        // frame.
        Vector2 tempOffset = _mainTexture.GetTextureOffset(_mainTexID) + AnimationTranslationSpeed * Time.deltaTime;

		if (_mainTexture != null)
		{
            _mainTexture.SetTextureOffset(_mainTexID, tempOffset);
		}
	}
}
