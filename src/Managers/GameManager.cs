/*
 * Runs the session from boot to exit. Two screen fades are chained: the first logs the app-open
 * event and starts PostFadeIn, and the second loads saved or fresh state and then enables the
 * pointer. Each frame a small completion state machine runs, where _isReadyToComplete turns into
 * _isCompleted one frame later. Application pause and resume are passed on as events.
 */
using System.Collections;
using Flutter.Data;
using Flutter.Quest;
using Flutter.UI;
using UnityEngine;
using Zenject;

namespace Flutter.Managers
{
	public class GameManager : MonoBehaviour
	{
		public delegate void OnGameEventHandler();
		
		public event OnGameEventHandler OnGameCompleted;
		public event OnGameEventHandler OnGamePaused;
		public event OnGameEventHandler OnGameResumed;
		
		public Transform InitialMovePoint;
		
		private PointerManager _pointerManager;
		private AudioController _audioController;
		private ToolManager _toolManager;
		private DataManager _dataManager;
		private TeleportManager _teleportManager;
		private WorldData _worldData;
		private QuestManager _questManager;
		private QuestFactory _questFactory;
		private bool _isCompleted;
		private bool _isReadyToComplete;
		private JournalManager _journalManager;
		private SceneChanger _sceneChanger;
		private FadeToBlack _screenFade;

		/// <summary>
		/// Zenject method injection. Start, Update and the load path use these fields without null
		/// checks, so injection must run before Start.
		/// </summary>
		[Inject]
		public void Initialise( PointerManager pointerManager, AudioController audioController,
								  ToolManager toolManager, DataManager dataManager,
								  TeleportManager teleportManager, WorldData worldData,
								  QuestManager questManager, QuestFactory questFactory,
							   JournalManager journalManager, SceneChanger sceneChanger,
								FadeToBlack screenFade)
		{
			_pointerManager = pointerManager;
			_audioController = audioController;
			_toolManager = toolManager;
			_teleportManager = teleportManager;
			_dataManager = dataManager;
			_worldData = worldData;
			_questManager = questManager;
			_questFactory = questFactory;
			_journalManager = journalManager;
			_sceneChanger = sceneChanger;
			_screenFade = screenFade;
		}

		private void Start()
		{
			_screenFade.StartFadeForActionCoroutine(
				isFadeIn: false,
				immediateFadeSet: true,
				actionImmediate: null,
				actionPostFade: () =>
				{
					Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventAppOpen);
					StartCoroutine(PostFadeIn());
				},
				duration: 2.0f,
				curve: string.Empty
			);
		}

		private IEnumerator PostFadeIn()
		{
			yield return new WaitForSeconds(2.0f);
			// Player moving and data loading run as this fade's immediate action, so they finish
			// before the post-fade callback enables the pointer in StartGame.
			_screenFade.StartFadeForActionCoroutine(
				isFadeIn: true,
				immediateFadeSet: true,
				actionImmediate: () =>
				{
					_teleportManager.MovePlayer(new Vector3(0,-5000,0), 0.0f);
					LoadGameData();
				},
				actionPostFade: ()=>StartGame(),
				duration: 0.0f,
				curve: string.Empty
			);		
		}

		/// <summary>
		/// Quests are built before LoadState, so that both completing GameStart and quest
		/// PostDeserialise act on quests that already exist. Saving stays paused until every
		/// PostDeserialise call below has run.
		/// </summary>
		private void LoadGameData()
		{
			_dataManager.LoadDataBlobs();

			_questFactory.BuildQuests(this);

			_worldData.PauseSaving(true);

			var result = _worldData.LoadState();

			if (!result)
			{
				Debug.Log("LoadState failed - starting clean game");

				_worldData.ResetState();
				_questManager.CompleteQuest("GameStart");
			}
			else
			{
				Debug.Log("LoadState Succeded - Running PostDeserialise()");
				_questManager.PostDeserialise();
				_worldData.MainCameraData.PostDeserialise();
				Debug.Log("LoadState Succeded - Running PostDeserialise() Complete");
			}

			// These run on both the clean-start path and the loaded path.
			_toolManager.PostDeserialise(_worldData);
			_journalManager.PostDeserialise();
			_worldData.PauseSaving(false);
		}

		private void StartGame()
		{
			_pointerManager.Enabled = true;
		}

		private void Update()
		{
			
			if (_isCompleted)
			{
				// Music and ambience are stopped and subscribers notified before the exit scene is
				// requested.
				if (GvrControllerInput.ClickButtonDown)
				{
					_audioController.StopMusic();
					_audioController.StopAmbience();
					
					OnGameCompleted?.Invoke();
					
					_sceneChanger.LoadExitScene();
				}
				
				if (GvrControllerInput.AppButtonDown)
				{
					// Both flags must be cleared. If _isReadyToComplete stayed set, the else
					// branch would put the game back into completion on the next frame.
					_isReadyToComplete = false;
					_isCompleted = false;
					_pointerManager.Enabled = true;
				}
			}
			else if (_isReadyToComplete)
			{
				_isCompleted = true;
			}
			
			// This check is separate from the completion state. GetKey stays true while the key is
			// held, so Quit is requested on every such frame.
			if (Input.GetKey(KeyCode.Escape)) 
			{
				Application.Quit();
			}
		}

		private void OnApplicationPause(bool pause)
		{
			if (pause)
			{
				OnGamePaused?.Invoke();
			}
			else
			{
				OnGameResumed?.Invoke();
			}
		}

		private void OnApplicationQuit()
		{
			Firebase.Analytics.FirebaseAnalytics.LogEvent("Quit");
		}
	}
}
