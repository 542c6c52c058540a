using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Flutter.Enums;
using Flutter.Managers;
using Flutter.Extensions;
using Zenject;

namespace Flutter.Objects.Custom
{
	/// <summary>
	/// Handles interaction with the tent. The tent can be wrecked or placed up in its original position
	/// </summary>
	[ExecuteInEditMode]
	public class TentObject : CampingGear
	{
		public delegate void TentClicked();

		public event TentClicked OnTentClicked;
		
		/// <summary>
		/// Trigger names are hashed once here, so each SetTrigger call passes an int instead of a
		/// string.
		/// </summary>
		private static int HashOpenDoor = Animator.StringToHash("OpenDoor");
		private static int HashWreckTent = Animator.StringToHash("WreckTent");
		private static int HashCloseDoor = Animator.StringToHash("CloseDoor");
		private static int HashFixTent = Animator.StringToHash("FixTent");

		private int _emissiveID;
		private List<Material> _materials = new List<Material>();
		private SphereCollider _collider;
		private AudioManager _audioManager;
		private WeatherManager _weatherManager;
		private GameObject _tentBag;

		/// <summary>
		/// Only a tent that is up and intact offers sleep. A closed or wrecked tent shows the
		/// interact pointer.
		/// </summary>
		public override UIPointerType PointerType
		{
			get
			{
				if (IsOpen && !IsWrecked)
				{
					return UIPointerType.Sleep;
				}
				return UIPointerType.Interact;
			}
		}


		/// <summary>
		/// Returns whether or not the tent is wrecked
		/// </summary>
		public bool IsWrecked
		{
			get;
			private set;
		}

		[Inject]
		public void Initialise(AudioManager audioManager, WeatherManager weatherManager)
		{
			_audioManager = audioManager;
			//Add the tent and rocks materials for transition
			Renderer[] tentRenderers = transform.Find("Tent_RIG/Tent_GEO/Tent").GetComponents<Renderer>();
			foreach (var renderer in tentRenderers)
			{
				// Reading renderer.material gives each renderer its own material instance, so
				// emissive changes stay on this tent.
				_materials.Add(renderer.material);
			}
			_emissiveID = Shader.PropertyToID("_EmissionColor");

			_collider = GetComponent<SphereCollider>();
			// The collider is on only while the tent is packed. OnTargetClick and OpenGear widen
			// it to radius 2 once the tent is opened.
			_collider.enabled = !IsOpen;

			_weatherManager = weatherManager;

			_tentBag = transform.SearchForNamedChild("Tent_RIG/TentBag", false).gameObject;
		}

		/// <summary>
		/// Sets method of tent state (wrecked or not wrecked), starts the cloth animation, and enables/disables interaction
		/// </summary>
		/// <param name="isWrecked">Returns whether or not the tent is wrecked</param>
		public void WreckTent(bool isWrecked)
		{
			// IsWrecked is set before the trigger so PointerType and OnTargetClick see the new
			// state at once.
			IsWrecked = isWrecked;

			if (isWrecked)
			{
				_animator.SetTrigger(HashWreckTent);
				// Wrecking makes the tent clickable again so the next click can set it back up.
				IsTargetable = true;
			}
			else
			{
				_animator.SetTrigger(HashFixTent);
			}
		}

		/// <summary>
		/// If the tent has not been opened, open it, otherwise re-open the tent and allow user to wreck it
		/// </summary>
		public override void OnTargetClick()
		{
			if (!IsOpen)
			{
				base.OnTargetClick();
				_collider.radius = 2.0f;

				// The bag stays visible for one second after opening before it is deactivated.
				StartCoroutine(HideTentBag());

				IsTargetable = false;
			}
			else if (IsWrecked)
			{
				_audioManager.PlayOneShot("event:/SFX/World Sounds/TentSetup", transform.position, 0);

				WreckTent(false);
				IsTargetable = false;
			}
			

			// This fires after either branch, and also when neither applies, but only at dusk or
			// later. QuestEndOfDaySequence waits on it.
			if (IsNight() && OnTentClicked != null)
			{
				OnTentClicked();
			}
		}

		private IEnumerator HideTentBag()
		{
			yield return new WaitForSeconds(1.0f);
			_tentBag.SetActive(false);
		}


		/// <summary>
		/// Returns true if the current time to day if night
		/// </summary>
		private bool IsNight()
		{
			// Dusk and every TimeOfDay value ordered after it count as night.
			return _weatherManager.TransitioningTimeOfDay >= TimeOfDay.Dusk;
		}

		/// <summary>
		/// Changes an object's glow to a specific color
		/// </summary>
		/// <param name="targetEmissive">Target emissive color</param>
		/// <param name="fadeTime">Time to fade in seconds</param>
		public void ChangeEmissive(Color targetEmissive, float fadeTime, TimeOfDay timeOfDay)
		{
			StartCoroutine(ChangeEmissiveTextures(targetEmissive, fadeTime));
		}


		/// <summary>
		/// Resets an object's glow to a specific color
		/// </summary>
		/// <param name="newEmissive">Target emissive color</param>
		public void ResetEmissive(Color newEmissive, TimeOfDay timeOfDay)
		{
			// Sets the colour at once, with no fade.
			for (int i = 0; i < _materials.Count; i++)
			{
				_materials[i].SetColor(_emissiveID, newEmissive);
			}
		}

		public override bool ToolCanInteract(Enums.UITool tool)
		{
			return tool == UITool.Interact && IsNight();
		}

		/// <summary>
		/// Changes the material emissiveness over a period of time.
		/// </summary>
		/// <param name="targetEmissive">The target emissive color.</param>
		/// <param name="fadeTime">The time the transition should take.</param>
		private IEnumerator ChangeEmissiveTextures(Color targetEmissive, float fadeTime)
		{
			//Do nothing if the tent has no materials
			if (_materials.Count == 0)
				yield break;

			//Where the transition is currently at (used for iteration)
			var t = 0f;

			//Set the starting emissive color to the first material's
			Color startEmissive = _materials[0].GetColor(_emissiveID);
			// t steps by 0.05/fadeTime every 0.05 s; with fadeTime 2 that is 0.025 per step.
			// Running until t reaches 1.1 lets the last steps pass 1, and Color.Lerp clamps t, so
			// the materials end on the exact target. Every material fades from the first
			// material's starting colour.
			while (t < 1.1f)
			{
				//Set each materials emissive color
				for (int i = 0; i < _materials.Count; i++)
				{
					_materials[i].SetColor(_emissiveID, Color.Lerp(startEmissive, targetEmissive, t));
				}

				//Iterate the transition accounting for time, wait until next frame
				t += (1 / 20f) / fadeTime;
				yield return new WaitForSeconds(1 / 20f);
			}
		}

		/// <summary>
		/// Opens and closes the ornamental doors on the tent
		/// </summary>
		/// <param name="open">Whether or not the door should be opened or closed</param>
		public void OpenTentDoor(bool open)
		{
			if (open)
			{
				// Clearing the opposite trigger stops an earlier unconsumed request from firing
				// after this one.
				_animator.ResetTrigger(HashCloseDoor);
				_animator.SetTrigger(HashOpenDoor);
			}
			else
			{
				_animator.ResetTrigger(HashOpenDoor);
				_animator.SetTrigger(HashCloseDoor);
			}

			// An open door makes the tent clickable, and a closed one does not.
			IsTargetable = open;
		}

		public override void OpenGear(bool isOpen, bool immediate)
		{
			base.OpenGear(isOpen, immediate);

			// An immediate open skips the delayed bag hide and applies the open collider size at
			// once.
			if (isOpen && immediate)
			{
				_collider.radius = 2.0f;
				_tentBag.SetActive(false);
			}
		}
	}
}
