/*
 * Drives the emission colour of the materials on all child renderers according to time of day,
 * either setting it at once or fading it with a coroutine. Initialise must run first, because it
 * fills the material list and looks up the property ID that the later calls use.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Flutter.Enums;

namespace Flutter.Managers
{
	public class MushroomEmissiveManager : MonoBehaviour
	{
		private int _emissiveID;
		private List<Material> _materials = new List<Material>();
		[Zenject.Inject]
		public void Initialise()
		{
			var mushroomModels = transform.GetComponentsInChildren<Renderer>();
			foreach (Renderer mat in mushroomModels)
			{
				// Renderer.material returns a per-renderer instance, so colour changes here affect
				// only these renderers.
				_materials.Add(mat.material);
			}

			_emissiveID = Shader.PropertyToID("_EmissionColor");
		}
		public void SetTimeOfDay(TimeOfDay timeOfDay, float time = 0)
		{
			Color targetEmission = Color.white;

			switch(timeOfDay)
			{
				case TimeOfDay.Day:
					targetEmission = Color.black;
					break;
				case TimeOfDay.Dusk:
					targetEmission = new Color(1,1,1);
					break;
				case TimeOfDay.Night:
				case TimeOfDay.StormNight:
				case TimeOfDay.CloudyNight:
					targetEmission = new Color(1.5f, 1.5f, 1.5f);
					break;
				case TimeOfDay.StormDay:
					targetEmission = new Color(0.75f, 0.75f, 0.75f);
					break;
				default:
					break;
			}

			// A zero or negative duration applies the colour immediately.
			if (time <= 0)
			{
				for (int i = 0; i < _materials.Count; i++)
				{
					_materials[i].SetColor(_emissiveID, targetEmission);
				}
			}
			else
			{
				ChangeEmissive(targetEmission, time);
			}
		}
		private void ChangeEmissive(Color emissiveValue, float time)
		{
			StartCoroutine(FadeEmissiveTextures(emissiveValue, time));
		}
		IEnumerator FadeEmissiveTextures(Color targetEmissive, float time)
		{
			if (_materials.Count == 0) yield break;

			float t = 0;
		
			if (_materials[0].HasProperty(_emissiveID))
			{
				Color startEmissive = _materials[0].GetColor(_emissiveID);

				while (t < 1.1f)
				{
					for (int i = 0; i < _materials.Count; i++)
					{
						_materials[i].SetColor(_emissiveID, Color.Lerp (startEmissive, targetEmissive, t));
					}

					// Each 0.05 s tick advances t by 0.05/time. With time = 2 that is 0.025 per
					// tick, so it takes about 44 ticks (2.2 s) for t to reach 1.1. Lerp clamps t
					// above 1, so the last ticks hold the target colour.
					t += 0.05f / time;

					yield return new WaitForSeconds(0.05f);
				}
			}
			else
			{
				Debug.LogWarning("<color=red>Mushroom material doesn't yet support emissive</color>");
			}
		}
	}
}
