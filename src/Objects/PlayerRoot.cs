using Flutter.Managers;
using Flutter.UI;
using Flutter.Extensions;
using UnityEngine;
using Zenject;
using Flutter.Enums;

namespace Flutter.Objects
{
	/// <summary>
	/// Store player object manipulations
	/// </summary>
	public class PlayerRoot : MonoBehaviour
	{
		public float WarpTime = 0.1f;
		public Vector3 ObserverPositionDelta;
		private FadeToBlack _screenFader;
		private GlobalSettings _settings;
		private Camera _camera;
		private Light _playerLight;
		private WeatherManager _weatherManager;
		public MapLocations CurrentMapLocation { get; set; }

		[Inject]
		public void Initialise(FadeToBlack screenFader, GlobalSettings settings, Camera camera)
		{
			_screenFader = screenFader;
			_settings = settings;
			_playerLight = transform.SearchForNamedChild<Light>("PlayerLight", false);
			_camera = camera;
			// The light starts off and only comes on through time-of-day transitions.
			LerpLight(0);
		}

		public void RegisterWeatherManager(WeatherManager weatherManager)
		{
			_weatherManager = weatherManager;
			if (_weatherManager != null)
			{
				// Nothing is subscribed when the manager is null.
				_weatherManager.OnTimeOfDayTransition += HandleOnTimeOfDayTransition;
			}
		}

		/// <summary>
		/// Going into night, the intensity ramps from 0 to 1. Coming out of night, it ramps from 1
		/// to 0. For example, percent 0.25 from Night to Day gives 0.75. Other pairs snap to 0 or
		/// 1, and a from value that is not listed leaves the light unchanged.
		/// </summary>
		private void HandleOnTimeOfDayTransition(TimeOfDay fromTimeOfDay, TimeOfDay toTimeOfDay, float percent)
		{
			switch (fromTimeOfDay)
			{
				case TimeOfDay.Day:
				case TimeOfDay.StormDay:
				case TimeOfDay.Dusk:
					switch (toTimeOfDay)
					{
						case TimeOfDay.Night:
						case TimeOfDay.StormNight:
							LerpLight(percent);
							break;
						default:
							LerpLight(0);
							break;
					}
					break;
				case TimeOfDay.Night:
				case TimeOfDay.StormNight:
					switch (toTimeOfDay)
					{
						case TimeOfDay.Day:
						case TimeOfDay.StormDay:
						case TimeOfDay.Dusk:
							LerpLight(1 - percent);
							break;
						default:
							LerpLight(1);
							break;
					}
					break;
			}
		}

		private void LerpLight(float percent)
		{
			if (_playerLight != null)
			{
				// The percent is used directly as intensity, so its 0 to 1 range is also the
				// intensity range.
				_playerLight.intensity = percent;
			}
		}

		/// <summary>
		/// Moves the player to a new position while considering player height
		/// </summary>
		/// <param name="newGroundPosition">Where the player is on the ground</param>
		/// <param name="newRotation">What the new rotation will be</param>
		public void MovePlayer(Vector3 newGroundPosition, MapLocations newMapLocation, Quaternion newRotation, MovementDisplayMethod method)
		{
			// The location changes at once, even for Blink and Warp, before the player actually
			// arrives.
			CurrentMapLocation = newMapLocation;
			//Set new player head position
			var newHeadPosition = new Vector3(newGroundPosition.x, newGroundPosition.y + _settings.PlayerHeight, newGroundPosition.z);

			// A method value that is not listed moves nothing, but the location has already been
			// updated.
			switch (method)
			{
				case MovementDisplayMethod.Blink:
					MovePlayerWithBlink(newHeadPosition, newRotation);
					break;
				case MovementDisplayMethod.Instant:
					MovePlayerInstant(newHeadPosition, newRotation);
					break;
				case MovementDisplayMethod.Warp:
					MovePlayerWithWarp(newHeadPosition, newRotation);
					break;
			}
		}

		private void MovePlayerInstant(Vector3 newHeadPosition, Quaternion newRotation)
		{
			//Move the player immediately
			transform.position = newHeadPosition;
			transform.rotation = newRotation;
		}

		private void MovePlayerWithBlink(Vector3 newHeadPosition, Quaternion newRotation)
		{
			//Fade the screen for transition, then move the player
			_screenFader.StartFadeForActionCoroutine(true, true, () => MovePlayerInstant(newHeadPosition, newRotation));
		}

		private void MovePlayerWithWarp(Vector3 newHeadPosition, Quaternion newRotation)
		{
			//Smoothly move the player
			iTween.MoveTo(gameObject, iTween.Hash("position", newHeadPosition, "time", WarpTime, "easetype", iTween.EaseType.linear));
			// Both tweens share WarpTime and linear easing, so position and rotation finish
			// together.
			iTween.RotateTo(gameObject, iTween.Hash("rotation", newRotation.eulerAngles, "time", WarpTime, "easetype", iTween.EaseType.linear));
		}

		public void MovePlayer(Vector3 newGroundPosition, MapLocations newMapLocation, float newRotation, MovementDisplayMethod method)
		{
			// Only yaw is applied, giving an upright rotation.
			MovePlayer(newGroundPosition, newMapLocation, Quaternion.Euler(0, newRotation, 0), method);
		}

		public void MovePlayer(Vector3 newGroundPosition, MapLocations newMapLocation, MovementDisplayMethod method)
		{
			// The current rotation is kept.
			MovePlayer(newGroundPosition, newMapLocation, transform.rotation, method);
		}

		/// <summary>
		/// Gets the relative angle of the player body.
		/// </summary>
		public float RotationAngle
		{
			get { return transform.rotation.eulerAngles.y; }
		}

		/// <summary>
		/// Gets the delta of the head angle and the rotation angle
		/// </summary>
		public float HeadRotationDelta
		{
			// Both angles are in 0 to 360, so the result spans -360 to 360. For example, camera 10
			// and body 350 gives -340, not 20.
			get { return _camera.transform.rotation.eulerAngles.y - RotationAngle; }
		}

		/// <summary>
		/// Gets the relative angle of the camera.
		/// </summary>
		public Quaternion LocalCameraAngle
		{
			get
			{
				Vector3 localRotation = _camera.transform.localRotation.eulerAngles;
				// Roll is discarded.
				localRotation.z = 0;
				return Quaternion.Euler(localRotation);
			}
		}

		/// <summary>
		/// Gets the relative angle of the camera in the y plane
		/// </summary>
		public Quaternion LocalCameraForwardAngle
		{
			get
			{
				Vector3 localRotation = _camera.transform.localRotation.eulerAngles;
				localRotation.z = 0;
				// Pitch is also discarded, leaving yaw only.
				localRotation.x = 0;
				return Quaternion.Euler(localRotation);
			}
		}
	}
}
