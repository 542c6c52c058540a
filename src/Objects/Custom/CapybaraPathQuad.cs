using UnityEngine;

namespace Flutter.Objects.Custom
{
	public class CapybaraPathQuad : MonoBehaviour
	{
		private void Start()
		{
			//Disables the mesh render for the capybara path visual in game so we just see the wood texture
			var meshRenderers = GetComponent<MeshRenderer>();
			// Objects without a MeshRenderer are skipped instead of throwing a null reference.
			if (meshRenderers != null)
			{
				meshRenderers.enabled = false;
			}
		}
	}
}
