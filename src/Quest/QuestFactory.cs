/*
 * Builds the game's whole quest graph, five in-game days plus a first-day tutorial, and adds each
 * node to QuestManager along with delegates that move characters and change weather, lantern,
 * fireplace and journal state at each step. Zenject calls Initialise first to hand over the
 * managers and look up named scene objects, and BuildQuests must run after it because every
 * builder reads those fields. BuildQuests creates a root node and passes it through one builder
 * per day. Each builder returns its end-of-day node, which becomes the next day's prerequisite,
 * and the tutorial is spliced into day one. Saving is paused for the whole build, and captured
 * locals let one node's delegates reach objects that another node's delegates create.
 */
using System;
using Flutter.Characters.Butterfly;
using Flutter.Characters.Capybara;
using Flutter.Data;
using Flutter.Enums;
using Flutter.Extensions;
using Flutter.Interaction;
using Flutter.Managers;
using Flutter.Objects;
using Flutter.Objects.Custom;
using Flutter.UI;
using UnityEngine;
using Zenject;

namespace Flutter.Quest
{
	public class QuestFactory
	{
		/// <summary>
		/// Zenject calls this method through the [Inject] attribute once it has resolved every
		/// parameter. Besides storing references, it looks up scene objects by child name beneath
		/// roots held in SceneSettings, so those names must exist in the hierarchy when injection
		/// runs. The builders later use these cached objects without searching again.
		/// </summary>
		[Inject]
		public void Initialise
		(
			QuestManager questManager,
			DataManager dataManager,
			ButterflyManager butterflyManager,
			ToolManager toolManager,
			JournalManager journalManager,
			SceneSettings sceneSettings,
			WeatherManager weatherManager,
			PathingManager pathing,
			AudioManager audioManager,
			WorldData worldData,
			GodRay.Factory godRayFactory,
			FeedbackEffect.Factory feedbackEffectFactory,
			HintText.Factory hintFactory,
			Objects.PlayerRoot player,
			ViewportManager viewportManager,
			CapybaraRoot capybaraRoot,
			Characters.Toucan.ToucanRoot toucanRoot,
			CharacterManager characterManager,
			TeleportManager teleportManager,
			PointerManager pointerManager,
			LanternDragable lanternDragable,
			FadeToBlack screenFade,
			JournalModel journalModel,
			HintUI hintUI,
			Camera camera,
			SceneChanger sceneChanger,
			CameraManager cameraManager
		)
		{
			_questManager = questManager;
			_dataManager = dataManager;
			_butterflyManager = butterflyManager;
			_toolManager = toolManager;
			_journalManager = journalManager;
			_sceneSettings = sceneSettings;
			_weatherManager = weatherManager;
			_pathing = pathing;
			_audioManager = audioManager;
			_worldData = worldData;
			_godRayFactory = godRayFactory;
			_feedbackEffectFactory = feedbackEffectFactory;
			_hintFactory = hintFactory;
			_player = player;
			_viewportManager = viewportManager;
			_capybaraRoot = capybaraRoot;
			_toucanRoot = toucanRoot;
			_hintUI = hintUI;
			// The adult capybara's AI is cached once here. Each day's builder drives the adult
			// through this field rather than through _capybaraRoot.
			_capybaraAI = capybaraRoot.Capybara.AI;
			_characterManager = characterManager;
			_teleportManager = teleportManager;
			_pointerManager = pointerManager;
			_lantern = lanternDragable;
			// Depends on _sceneSettings having been assigned a few lines above. The one canvas
			// found here is passed to all five end-of-day sequences.
			_endOfDayCanvas = _sceneSettings.QuestsRootNode.SearchForNamedChild<EndOfDayCanvas>("EndOfDayScreen");
			_screenFade = screenFade;
			_journalModel = journalModel;
			_camera = camera;
			_bookInstructions = journalModel.BookInstructions;
			_sceneChanger = sceneChanger;
			_cameraManager = cameraManager;

			_cameraModel = _sceneSettings.QuestFirstButterflyRoot.SearchForNamedChild<CameraModel>("Camera");
			// _campsiteRoot must be set before the tent and chair searches that follow, because
			// both look beneath it. The chair target is reused by the sit-on-chair quests and by
			// the day four stool click.
			_campsiteRoot = _sceneSettings.QuestsRootNode.SearchForNamedChild("QuestCampsiteObjects");
			_tent = _campsiteRoot.SearchForNamedChild<TentObject>( "CampTentAnimation");
			_chairMove = _campsiteRoot.SearchForNamedChild<MoveTarget>("CampChairAnimation");
			// Intro spawn point for days two to five. Day one starts at the GameManager's
			// InitialMovePoint instead.
			_postDayOneStartPoint = _sceneSettings.QuestsRootNode.SearchForNamedChild("PostDayOneStartPoint");
		}

		/// <summary>
		/// Puts the world into its pre-game state, with every path blocked and the capybara asleep.
		/// Later quests reopen paths one at a time, starting with the Camp path when the tutorial's
		/// shoes are picked up.
		/// </summary>
		private void SetInitialState()
		{
			_pathing.SetAllPathBlocked(true);
			_capybaraAI.SetSleeping(true);
		}
	
		/// <summary>
		/// Stores the GameManager first because the day one intro reads its InitialMovePoint while
		/// being constructed. Saving stays paused while nodes are added and resumes only after the
		/// ID check, so no partly built graph gets saved. Each day builder receives the previous
		/// day's end node as its start prerequisite, which chains the five days in order.
		/// </summary>
		public void BuildQuests(GameManager gameManager)
		{
			_gameManager = gameManager;
			
			_worldData.PauseSaving(true);
			SetInitialState();
			
			// Root node with no prerequisite. Every later node descends from it, directly or
			// through the chain of end-of-day nodes.
			var gameStart = _questManager.AddQuest(new QuestNode("GameStart", 1));

			var day1End = BuildDay1Quests(gameStart);
			var day2End = BuildDay2Quests(day1End);
			var day3End = BuildDay3Quests(day2End);
			var day4End = BuildDay4Quests(day3End);
			var day5End = BuildDay5Quests(day4End);

			// A true result means some quest ID was not set correctly. The only reaction is an
			// error log: the build is kept and saving still resumes.
			var idCheck = _questManager.QuestIDVerificationCheck();
			if ( idCheck ){
				Debug.LogError("A Quest ID has not been set correctly, check parameter initialisation in the Quest Factory");
			}

			_worldData.PauseSaving(false);

		}
		
		/// <summary>
		/// Coroutine run at the start of days two to five. It is started on the player object
		/// because QuestFactory does not derive from MonoBehaviour and cannot run coroutines
		/// itself. Fire, journal and photo state are reset and saved before the yield; after a
		/// quarter-second wait in scaled game time, as WaitForSeconds uses, the book tool is
		/// selected.
		/// </summary>
		private System.Collections.IEnumerator NewDayStart()
		{
			_sceneSettings.MissionFireplaceBuilder.IsFireBurning = false;
			_journalManager.ResetBookToIntro();
			_worldData.MainCameraData.ResetPhotoList();
			_journalManager.CurrentDayPhotoCount = 0;
			// The save comes after the resets, so the stored state opens the new day with zero
			// photos and an unlit fire.
			_worldData.SaveState();

			
			yield return new WaitForSeconds(0.25f);
			
			_toolManager.SetCurrentTool(UITool.Book);
		}
		
		private QuestNode BuildFireplaceQuest(QuestNode startQuest, int dayNumber)
		{
			return startQuest;
		}
	
		/// <summary>
		/// Builds day one: a setup node, the intro, the tutorial from BuildFirstTutorialQuest, then
		/// camp, photo, waterfall, capybara and butterfly tasks. These feed a join node that gates
		/// the end-of-day sequence. The end-of-day node is returned for day two.
		/// </summary>
		private QuestNode BuildDay1Quests(QuestNode startQuest)
		{
			// Day one's setup runs before its intro, the reverse of later days. Its complete
			// action forces the day one state: day counter 1, rain off, babies locked, toucan
			// shown, capybara rebooted and asleep at BigTreeRest with friendship zero, and the
			// fireplace unclickable and unlit.
			var day1StartExtras = _questManager.AddQuest(new QuestPerformAndComplete("Day1Setup", 1))
				.AddPrerequisite(startQuest)
				.RegisterOnCompleteAction(() => {
					_worldData.CurrentDay = 1;
					_weatherManager.StartRainEffect(false, 1, false);
					_capybaraAI.UnlockBabies(false);
					_toucanRoot.ShowToucan(true);
					_capybaraAI.Reboot();
					_capybaraAI.WarpToPointOfInterest(PointsOfInterest.BigTreeRest);
					_capybaraAI.SetSleeping(true);
					_capybaraAI.SetFriendshipLevel(0, false);
					
					_sceneSettings.MissionFireplaceBuilder.EnableClick(false);
					_sceneSettings.MissionFireplaceBuilder.IsFireBurning = false;
					
					// Disable lantern until day 2 window
					_lantern.gameObject.SetActive(false);

					// The day five nest is closed here and made untargetable. It becomes
					// targetable again only when the day five OpenCapybaraNest quest activates.
					var day5Object = _sceneSettings.QuestsRootNode.SearchForNamedChild("QuestDay5Root");
					var nestObject = day5Object.SearchForNamedChild<CampingGear>("NestAnimation");
					nestObject.OpenGear(false, true);
					nestObject.IsTargetable = false;
				});

			// The day one intro uses the GameManager's initial move point rather than the shared
			// post-day-one start point.
			var day1Beginning = _questManager.AddQuest(new QuestDisplayDayIntro("DayIntro1", 1, _player, _screenFade, _teleportManager, _gameManager.InitialMovePoint, _tent))
				.AddPrerequisite(day1StartExtras);
			
			var day1Daytime = _questManager.AddQuest(new QuestSetTimeOfDay("Day1Daytime", 1, _weatherManager, TimeOfDay.Day)).AddPrerequisite(day1Beginning);

			// Clicking the capybara completes this node. Activation forces friendship zero and a
			// sleeping pose at the day one spot. On completion friendship rises to 1, both diary
			// pages are recorded, interaction is disabled and the capybara runs to
			// QuestDay1Runaway.
			var capybaraHomeDiscovered = _questManager.AddQuest(new QuestWaitForObjectClick("Day1UnlockCapybara", 1, _capybaraRoot.Capybara.GetComponent<CapybaraClickTarget>(), true, _godRayFactory))
				.AddPrerequisite(day1Beginning)
				.RegisterOnActivateAction(()=> {
					_capybaraAI.SetFriendshipLevel(0);
					_capybaraAI.WarpToPointOfInterest(PointsOfInterest.QuestDay1Sleeping);
					_capybaraAI.SetSleeping(true);
				})
				.RegisterOnCompleteAction(() => {
					_capybaraAI.SetFriendshipLevel(1, true);
					_journalManager.CompleteToDoObjective("FindAnimal");
					_journalManager.AddDiaryState("DiaryCapybara1", DiaryEntryState.FirstPageDiscovered | DiaryEntryState.SecondPageDiscovered,  _capybaraRoot.Capybara.FeedbackPosition);

					_capybaraAI.SetAfraid(0);
					_capybaraAI.EnableInteraction(false);
					
					
					// The nested callbacks set the order. The warp to BigTreeRest and the walk to
					// BigTreeOverlook happen only after the runaway walk reports arrival, and
					// sleeping starts only after the second walk arrives.
					_capybaraAI.SetWalkToPointOfInterest(PointsOfInterest.QuestDay1Runaway, true, () => {

						_capybaraAI.WarpToPointOfInterest(PointsOfInterest.BigTreeRest);
						_capybaraAI.SetWalkToPointOfInterest(PointsOfInterest.BigTreeOverlook, false, () => {
							_capybaraAI.SetSleeping(true);
						});
						

						

					});
				})
				.RegisterOnCompleteDeserialiseAction(() => {
					// Jumps straight to the end state of the walk chain, asleep at BigTreeOverlook
					// with interaction off, and skips the walks. Friendship is set with false
					// here, where the complete action passed true.
					_capybaraAI.SetFriendshipLevel(1, false);

					_capybaraAI.WarpToPointOfInterest(PointsOfInterest.BigTreeOverlook);
					_capybaraAI.SetSleeping(true);
					_capybaraAI.EnableInteraction(false);
				});

			// The tutorial's last node gates the rest of day one, not day1Beginning. Camp setup,
			// the first photo, both waterfall teleport checks, the waterfall path and the chair
			// therefore wait until the perch tutorial page is done.
			var tutorialQuest = BuildFirstTutorialQuest(day1Beginning);
			
			var day1CampSetup = _questManager.AddQuest(new QuestDeployCamp("SetupCamp", 1, _campsiteRoot, _godRayFactory, _hintUI, _journalManager))
				.AddPrerequisite(tutorialQuest)
				.RegisterOnActivateAction(() => {
					// The light beam hint is shown only when _hintUI tests true, and stays up for
					// 8 seconds.
					if (_hintUI){
						_hintUI.DisplayHint("HINT_LIGHTBEAM", true, null, 8f, true);
					}							
				})
				.RegisterOnCompleteAction(() => {
					_journalManager.CompleteToDoObjective("UnpackCamp");
				})
				.RegisterOnCompleteDeserialiseAction(() => {
				
				});

			var firstPhotoQuest = _questManager.AddQuest(new QuestWaitForPhoto("FirstDayPhoto", 1, _worldData, _journalManager))
				.AddPrerequisite(tutorialQuest);

			// This node and the later TeleportToWaterfall node both wait for a teleport to
			// Waterfall. This one needs only the tutorial; the later one also needs the waterfall
			// path to be unlocked.
			var teleportToWaterfall = _questManager.AddQuest(new QuestWaitForTeleport("WaterfallTeleport", 1, _teleportManager, _journalManager, MapLocations.Waterfall))
				.AddPrerequisite(tutorialQuest);

			var tutorailRootQuest = _sceneSettings.QuestsRootNode.SearchForNamedChild("QuestTutorial");
			var waterfallPathRoot = tutorailRootQuest.SearchForNamedChild("QuestWaterfallPathRoot");

			// Needs both the tutorial and a deployed camp. The path unlock is given both
			// WaterfallPath and Waterfall as its map locations.
			var waterfallPathUnlocked = _questManager.AddQuest(new QuestUnlockPath("WaterfallPath", 1, false, _audioManager, _pathing, _player, _viewportManager, waterfallPathRoot, new MapLocations[] {MapLocations.WaterfallPath, MapLocations.Waterfall}, _hintFactory, true))
				.AddPrerequisite(tutorialQuest)
				.AddPrerequisite(day1CampSetup);

			var sitChairTutorial = _questManager.AddQuest(new QuestSitOnChair("SitChairDay1", 1, _chairMove, _journalManager, _weatherManager))
				.AddPrerequisite(tutorialQuest);

			var unlockWaterfall = _questManager.AddQuest(new QuestWaitForTeleport("TeleportToWaterfall", 1, _teleportManager, _journalManager, MapLocations.Waterfall))
				.AddPrerequisite(waterfallPathUnlocked)
				.RegisterOnCompleteAction(() => {
					_hintUI.DisplayHint("HINT_SHAKE_TREE", true);
				})
				.RegisterOnCompleteDeserialiseAction(() => {
				
				});
			
			// Dido is unlocked through QuestUnlockButterflyOnDeformable, under the second
			// butterfly root, once the waterfall path is open.
			var didoButterflyUnlock = _questManager.AddQuest(new QuestUnlockButterflyOnDeformable("UnlockDido", 1, _dataManager, _butterflyManager, _journalManager, _godRayFactory, "DidoLongwing", "DidoAttraction", _sceneSettings.QuestSecondButterflyRoot))
				.AddPrerequisite(waterfallPathUnlocked);

			// Each day builds one to-do check with a true flag and one with a false flag, and the
			// false-flag check always follows the true-flag one. On day three it follows through
			// the night node; on the other days it follows directly.
			var day1ToDoComplete = _questManager.AddQuest(new QuestToDoItemsCompleted("ToDoItemsDay1", 1, _journalManager, true))
				.AddPrerequisite(day1Beginning);
			
			// Dusk and the fire lighting share the same three prerequisites, so both become
			// available together once the capybara is found, Dido is unlocked and the true-flag
			// to-do check is done.
			var duskQuest = _questManager.AddQuest(new QuestSetTimeOfDay("FirstDusk", 1, _weatherManager, TimeOfDay.Dusk))
				.AddPrerequisite(capybaraHomeDiscovered)
				.AddPrerequisite(didoButterflyUnlock)
				.AddPrerequisite(day1ToDoComplete);
			
			// Declared outside the delegates so the complete action can destroy the hint that
			// activation creates. It stays null unless the activate action ran, hence the null
			// check before Destroy.
			HintText lightFireTutorialHintText = null;
			var lightFireInstructionQuest = _questManager.AddQuest(new QuestWaitForObjectClick("FirstDayLightFire", 1, _sceneSettings.MissionFireplaceBuilder, false, _godRayFactory))
				.AddPrerequisite(capybaraHomeDiscovered)
				.AddPrerequisite(didoButterflyUnlock)
				.AddPrerequisite(day1ToDoComplete)
				.RegisterOnActivateAction(() => {
					// The hint is attached to the fireplace transform, offset by Vector3.up and
					// scaled 1.5 on x.
					lightFireTutorialHintText = _hintFactory.Create("Light Fire", true, _sceneSettings.MissionFireplaceBuilder.transform, Vector3.up, new Vector3(1.5f, 1f, 1f));
					_sceneSettings.MissionFireplaceBuilder.EnableClick(true);
					_sceneSettings.MissionFireplaceBuilder.IsFireBurning = false;
				})
				.RegisterOnCompleteAction(() => {
					_sceneSettings.MissionFireplaceBuilder.EnableClick(false);
					_sceneSettings.MissionFireplaceBuilder.IsFireBurning = true;
					if (lightFireTutorialHintText != null){
						lightFireTutorialHintText.Destroy();
					}
					
					if (_hintUI){
						_hintUI.DisplayHint("FIREPLACE_DISCOVERY", true);
					}
					
					_journalManager.CompleteToDoObjective("LightCampfireDay1");
				})
				.RegisterOnCompleteDeserialiseAction(() => {
					_sceneSettings.MissionFireplaceBuilder.EnableClick(false);
					_sceneSettings.MissionFireplaceBuilder.IsFireBurning = true;
				});
			
			// Night is not a prerequisite of the end-of-day node. The end-of-day complete action
			// marks this node complete through QuestManager instead.
			var setDarkQuest = _questManager.AddQuest(new QuestSetTimeOfDay("FirstNight", 1, _weatherManager, TimeOfDay.Night))
				.AddPrerequisite(lightFireInstructionQuest);

			// The Nightfighter's to-do callback is passed into the constructor rather than
			// registered afterwards. The node opens at dusk.
			var nightButterflyQuest = _questManager.AddQuest(new QuestUnlockAndDocumentButterfly("UnlockNightFighter", 1, _dataManager, _butterflyManager, _journalManager, _godRayFactory, "Nightfighter", "Nightfighter", _sceneSettings.QuestsRootNode.SearchForNamedChild("QuestTutorial").SearchForNamedChild("QuestButterflyNightFighterUnlock"), () => {
						_journalManager.CompleteToDoObjective("NightButterfly");
					}))
				.AddPrerequisite(duskQuest);

			var day1ToDoEveningComplete = _questManager.AddQuest(new QuestToDoItemsCompleted("ToDoItemsNight1", 1, _journalManager, false))
				.AddPrerequisite(day1ToDoComplete);

			// A join node with no actions. It groups the Nightfighter, the fire, the first photo
			// and the night to-do check so the end-of-day sequence needs only one prerequisite.
			var allDayOneComplete = _questManager.AddQuest(new QuestNode("Day1ObjectivesComplete", 1))
				.AddPrerequisite(nightButterflyQuest)
				.AddPrerequisite(lightFireInstructionQuest)
				.AddPrerequisite(firstPhotoQuest)
				.AddPrerequisite(day1ToDoEveningComplete)
				;
			
			// On completion, the day's night node is completed explicitly, because it is not among
			// this node's prerequisites.
			var day1QuestEnd = _questManager.AddQuest(new QuestEndOfDaySequence("EndOfDay1", 1, _tent, _screenFade, _player, _journalManager, _pointerManager, _toolManager, _endOfDayCanvas, _journalModel, _audioManager, _camera, _sceneChanger))
				.AddPrerequisite(allDayOneComplete)
				.RegisterOnCompleteAction(() => {
					_questManager.CompleteQuest(setDarkQuest);
				})
				.RegisterOnCompleteDeserialiseAction(() => {
				
				});
				
			return day1QuestEnd;
		}

		/// <summary>
		/// Builds day two: an intro at the post-day-one start point, a start node that resets daily
		/// state, then the cave branch, two cave butterflies, the lantern at camp and the moth that
		/// follows it. The end-of-day node is returned for day three.
		/// </summary>
		private QuestNode BuildDay2Quests(QuestNode startQuest)
		{
			var day2StartScreen = _questManager.AddQuest(new QuestDisplayDayIntro("DayIntro2", 2, _player, _screenFade, _teleportManager, _postDayOneStartPoint, _tent))
				.AddPrerequisite(startQuest);

			// Setup follows the intro here, the reverse of day one. It sets the day counter,
			// reboots the capybara, stops rain and re-enables the lantern object that day one hid,
			// with its light off.
			var day2StartExtras = _questManager.AddQuest(new QuestNode("Day2Start", 2))
				.AddPrerequisite(day2StartScreen)
				.RegisterOnCompleteAction(() => {
					_worldData.CurrentDay = 2;
					_capybaraAI.Reboot();
					_weatherManager.StartRainEffect(false, 1, false);
					_lantern.gameObject.SetActive(true);
					_lantern.EnableLight(false);
					
					_sceneSettings.MissionFireplaceBuilder.EnableClick(false);
					_sceneSettings.MissionFireplaceBuilder.IsFireBurning = false;
				});

			var day2Root = _sceneSettings.QuestsRootNode.SearchForNamedChild("QuestDay2Root");
			
			// Activation adds day two journal entries and starts NewDayStart on the player object.
			var day2Daytime = _questManager.AddQuest(new QuestSetTimeOfDay("Day2Daytime", 2, _weatherManager, TimeOfDay.Day))
				.AddPrerequisite(day2StartExtras)
				.RegisterOnActivateAction(() => {
					
					_journalManager.AddNewDayEntries(2);
					_player.StartCoroutine(NewDayStart());
				});

			var day2ToDoComplete = _questManager.AddQuest(new QuestToDoItemsCompleted("DayToDoItems2", 2, _journalManager, true))
				.AddPrerequisite(day2StartExtras);
			
			// Teleporting to the cave entrance ticks the ExploreCave to-do. This branch runs
			// alongside the capybara branch; neither depends on the other.
			var exploreCave = _questManager.AddQuest(new QuestWaitForTeleport("Day2ExploreCave", 2, _teleportManager, _journalManager, MapLocations.CaveEntrance))
				.RegisterOnCompleteAction(() => {
					_journalManager.CompleteToDoObjective("ExploreCave");
				})
				.RegisterOnCompleteDeserialiseAction(() => {})
				.AddPrerequisite(day2StartExtras);

			// Looking at the capybara completes this node. It starts asleep beside the cave path
			// at friendship 1. On completion friendship becomes 2, the second diary entry is
			// added, and the capybara walks to CapybaraHome1 and turns unsure. The deserialise
			// action warps it there directly.
			var offerToDrawAside = _questManager.AddQuest(new QuestWaitForObjectObserved("Day2CapybaraOpensPath", 2, _capybaraRoot.Capybara.GetComponent<ViewObservableObject>()))
				.AddPrerequisite(day2StartExtras)
				.RegisterOnActivateAction(() => {
					_capybaraAI.SetFriendshipLevel(1, false);
					_capybaraAI.WarpToPointOfInterest(PointsOfInterest.CampsiteCavePath);
					_capybaraAI.SetSleeping(true);
				})
				.RegisterOnCompleteAction(() => {
					_capybaraAI.SetFriendshipLevel(2, true);
					_journalManager.AddDiaryState("DiaryCapybara2", DiaryEntryState.FirstPageDiscovered | DiaryEntryState.SecondPageDiscovered, _capybaraRoot.Capybara.FeedbackPosition);

					_capybaraAI.SetAfraid(1);
					_capybaraAI.SetWalkToPointOfInterest(PointsOfInterest.CapybaraHome1, true, () => {
						_capybaraAI.SetUnsure();
					});

					_journalManager.CompleteToDoObjective("FindCapybara");
				})
				.RegisterOnCompleteDeserialiseAction(() => {
					_capybaraAI.SetFriendshipLevel(2, false);
					_capybaraAI.WarpToPointOfInterest(PointsOfInterest.CapybaraHome1);
					_capybaraAI.SetUnsure();
				});

			// Inserts a 0.5 second wait between the capybara being observed and the cave path
			// unlock.
			var capybaraUnlocksCave = _questManager.AddQuest(new QuestWaitTime("CapybaraUnlocksCave", 2, 0.5f))
				.AddPrerequisite(offerToDrawAside);
			
			var cavePathRoot = day2Root.SearchForNamedChild("QuestCavePathRoot");
			// The third argument is true here and for the big tree path but false for the
			// waterfall path, and the last argument is the reverse in each case.
			var cavePathUnlocked = _questManager.AddQuest(new QuestUnlockPath("CavePath", 2, true, _audioManager, _pathing, _player, _viewportManager, cavePathRoot, new MapLocations[] {MapLocations.CavePath, MapLocations.CaveEntrance} , _hintFactory, false))
				.AddPrerequisite(capybaraUnlocksCave)
				.RegisterOnCompleteAction(() => {
					_journalManager.CompleteToDoObjective("ClearPathway");
				});

			
			var saffronPlayboyRoot = day2Root.SearchForNamedChild("QuestSaffronPlayboyRoot");
			// Both cave butterflies depend only on the unlocked path, so they run in parallel.
			// Saffron Playboy goes through QuestUnlockButterflyOnDetachables and passes null as
			// its second id.
			var saffronPlayboyUnlocked = _questManager.AddQuest(new QuestUnlockButterflyOnDetachables("UnlockSaffronPlayboy", 2, _dataManager, _butterflyManager, _journalManager, _godRayFactory, "SaffronPlayboy", null, saffronPlayboyRoot))
				.AddPrerequisite(cavePathUnlocked);

			
			var brazilianOwlRoot = day2Root.SearchForNamedChild("QuestBrazillianOwlRoot");
			var brazilianOwlUnlocked = _questManager.AddQuest(new QuestUnlockAndDocumentButterfly("UnlockBrazillianOwl", 2, _dataManager, _butterflyManager, _journalManager, _godRayFactory, "BrazilianOwl", null, brazilianOwlRoot))
				.AddPrerequisite(cavePathUnlocked);

			var day2DuskComplete = _questManager.AddQuest(new QuestSetTimeOfDay("Dusk2", 2, _weatherManager, TimeOfDay.Dusk))
				.AddPrerequisite(saffronPlayboyUnlocked)
				.AddPrerequisite(brazilianOwlUnlocked)
				.AddPrerequisite(day2ToDoComplete);

			
			var day2NightToDoComplete = _questManager.AddQuest(new QuestToDoItemsCompleted("ToDoNight2", 2, _journalManager, false))
				.AddPrerequisite(day2ToDoComplete);

			// Unlike day one, the day two fire needs only the two butterflies, not the to-do
			// check, and creates no floating hint.
			var lightfireTutorialQuest = _questManager.AddQuest(new QuestWaitForObjectClick("Day2LightFire", 2, _sceneSettings.MissionFireplaceBuilder, false, _godRayFactory))
				.AddPrerequisite(saffronPlayboyUnlocked)
				.AddPrerequisite(brazilianOwlUnlocked)
				.RegisterOnActivateAction(() => {
					_sceneSettings.MissionFireplaceBuilder.EnableClick(true);
					_sceneSettings.MissionFireplaceBuilder.IsFireBurning = false;
				})
				.RegisterOnCompleteAction(() => {
					_sceneSettings.MissionFireplaceBuilder.EnableClick(false);
					_sceneSettings.MissionFireplaceBuilder.IsFireBurning = true;

					_journalManager.CompleteToDoObjective("LightCampfireDay2");
				});

			var questSecondNightLanternRoot = day2Root.SearchForNamedChild("QuestSecondNightLanternRoot");

			// The hanger and its DropGodrayPosition child are looked up while building. The
			// lantern quest places its god ray at that child's position.
			var hangerDropTarget = _campsiteRoot.SearchForNamedChild<DropTarget>("Hanger");
			var godRayTransform = hangerDropTarget.transform.SearchForNamedChild("DropGodrayPosition");

			var lanternDragable = _lantern.GetComponent<LanternDragable>();

			// Activation parents the lantern under LanternStartPosition with identity local
			// position and rotation and clears IsAttached, so it starts from a known spot whatever
			// earlier days did to it.
			var lanternCampsite = _questManager.AddQuest(new QuestLightLantern("SecondNightLantern", 2, _lantern, true, godRayTransform.position, _godRayFactory))
				.AddPrerequisite(saffronPlayboyUnlocked)
				.AddPrerequisite(brazilianOwlUnlocked)
				.AddPrerequisite(day2ToDoComplete)
				.RegisterOnActivateAction(() => {
					var startPosition = questSecondNightLanternRoot.SearchForNamedChild("LanternStartPosition");

					_lantern.transform.SetParent(startPosition);
					_lantern.transform.localPosition = Vector3.zero;
					_lantern.transform.localRotation = Quaternion.identity;

					lanternDragable.IsAttached = false;	
				})
				.RegisterOnCompleteAction(() => {
					// Snap lantern to hanger and turn off dragging, this should only happen if the player hasn't mucked around with the lantern.
					hangerDropTarget.OnTargetDrop(new Vector3(), lanternDragable);
					// Turning the component off after the snap stops further dragging. The drop
					// call receives a zero vector as its position argument.
					lanternDragable.enabled = false;

					_journalManager.CompleteToDoObjective("HangLantern");
				})
				.RegisterOnCompleteDeserialiseAction(()=> {
				
				});
			
			var pinkBullsEyeRoot = day2Root.SearchForNamedChild("QuestPinkBullseyeRoot");
			// The moth waits only on the lantern quest, and its to-do callback goes through the
			// constructor.
			var pinkBullsEyeUnlocked = _questManager.AddQuest(new QuestUnlockAndDocumentButterfly("UnlockPinkBullseye", 2, _dataManager, _butterflyManager, _journalManager, _godRayFactory, "PinkBullseye", null, pinkBullsEyeRoot, () => {
					_journalManager.CompleteToDoObjective("FindMoth");
				}))
				.AddPrerequisite(lanternCampsite);

			// Night needs both dusk and a lit fire. As on day one, it is not a prerequisite of the
			// end sequence, whose complete action marks it complete.
			var setDarkQuestDay2 = _questManager.AddQuest(new QuestSetTimeOfDay("Night2", 2, _weatherManager, TimeOfDay.Night))
				.AddPrerequisite(day2DuskComplete)
				.AddPrerequisite(lightfireTutorialQuest);

			var day2QuestEnd = _questManager.AddQuest(new QuestEndOfDaySequence("EndOfDay2", 2, _tent, _screenFade, _player, _journalManager, _pointerManager, _toolManager, _endOfDayCanvas, _journalModel, _audioManager, _camera, _sceneChanger))
				.AddPrerequisite(pinkBullsEyeUnlocked)
				.AddPrerequisite(lightfireTutorialQuest)
				.AddPrerequisite(day2NightToDoComplete)
				.RegisterOnCompleteAction(()=> {
					_questManager.CompleteQuest(setDarkQuestDay2);
				})
				.RegisterOnCompleteDeserialiseAction(() => {
				
				});
			
			return day2QuestEnd;
		}

		/// <summary>
		/// Builds day three: the reset, the queen swallowtail pair, feeding the capybara, and the
		/// Cramers88 and passion flower tasks that open the big tree path. After those come the
		/// horned devil pair and a cloudy night. The end-of-day node is returned for day four.
		/// </summary>
		private QuestNode BuildDay3Quests(QuestNode startQuest)
		{
			var day3StartScreen = _questManager.AddQuest(new QuestDisplayDayIntro("DayIntro3", 3, _player, _screenFade, _teleportManager, _postDayOneStartPoint, _tent))
				.AddPrerequisite(startQuest);

			// Besides the usual resets, this node closes the tent door, which no other day's start
			// node does, and turns the lantern light off again.
			var day3StartExtras = _questManager.AddQuest(new QuestNode("Day3Start", 3))
				.AddPrerequisite(day3StartScreen)
				.RegisterOnCompleteAction(() => {
					_worldData.CurrentDay = 3;
					_capybaraAI.Reboot();
				
					_weatherManager.StartRainEffect(false, 1, false);
				
					_lantern.gameObject.SetActive(true);
					_lantern.EnableLight(false);

					_tent.OpenTentDoor(false);
				
					_sceneSettings.MissionFireplaceBuilder.EnableClick(false);
					_sceneSettings.MissionFireplaceBuilder.IsFireBurning = false;
				});

			var day3Root = _sceneSettings.QuestsRootNode.SearchForNamedChild("QuestDay3Root");
			
			var day3Daytime = _questManager.AddQuest(new QuestSetTimeOfDay("Day3Daytime", 3, _weatherManager, TimeOfDay.Day))
				.AddPrerequisite(day3StartExtras)
				.RegisterOnActivateAction(() => {
					_journalManager.AddNewDayEntries(3);
					_player.StartCoroutine(NewDayStart());
				});

			var day3ToDoComplete = _questManager.AddQuest(new QuestToDoItemsCompleted("ToDoDay3", 3, _journalManager, true))
				.AddPrerequisite(day3StartExtras);

			
			var queenSwallowtailRoot = day3Root.SearchForNamedChild("QuestQueenSwallowtailRoot");
			ButterflyInstance queenMale = null;
			QuestUnlockAndDocumentButterfly unlockQueenButterfly = null;
			// The variable is declared null first because the activate action's lambda refers to
			// it, and C# rejects reading a local inside its own initialiser. The cast exposes
			// TriggerButterflyObserved on the node that AddQuest returns. Both butterfly ids
			// travel in one string separated by a vertical bar.
			unlockQueenButterfly = (QuestUnlockAndDocumentButterfly) _questManager.AddQuest(new QuestUnlockAndDocumentButterfly("UnlockQueenButterfly", 3, _dataManager, _butterflyManager, _journalManager, _godRayFactory, "QueenFemale|QueenMale", null, queenSwallowtailRoot, null))
				.AddPrerequisite(day3StartExtras).RegisterOnActivateAction(() => {
					// Only the male is spawned here. It is parked at StartMaleRestingSpot and set
					// to RestingIndefinite.
					queenMale = _butterflyManager.AddButterfly("QueenMale");

					var startRestingSpot = queenSwallowtailRoot.SearchForNamedChild("StartMaleRestingSpot");
					queenMale.Controller.transform.SetParent(startRestingSpot);
					queenMale.Controller.transform.localPosition = Vector3.zero;
					queenMale.Controller.transform.localRotation = Quaternion.identity;

					// This flag is local to one activation. The focus handler may run many times,
					// but the flag lets only the first call trigger the observation. After that, a
					// male already in RestingAttraction is left alone; otherwise it becomes
					// Unsure.
					bool hasBeenObserved = false;
					queenMale.Controller.AI.SetCurrentAction(ButterflyAI.ButterflyActions.RestingIndefinite);
					queenMale.Controller.OnViewFocused += ((observable, observeTime) => {
						if ( hasBeenObserved == false ){
							Debug.LogFormat("MaleObserved");
							hasBeenObserved = true;
							unlockQueenButterfly.TriggerButterflyObserved();
							
							if ( queenMale.Controller.AI.CurrentAction != ButterflyAI.ButterflyActions.RestingAttraction ){
								queenMale.Controller.AI.SetCurrentAction(ButterflyAI.ButterflyActions.Unsure);
							}
						}
					});
				})
				.RegisterOnCompleteAction(() => {
					_journalManager.CompleteToDoObjective("FindMatingButterflies");
				})
				.RegisterOnCompleteDeserialiseAction(() => {
					
				});
			
			
			var capybaraHungryAtCave = day3Root.SearchForNamedChild("CapybaraHungryAtCave");
			// The capybara waits at the CapybaraHungryAtCave marker. Completion uses the
			// day-number overload of AddDiaryState and raises friendship to 3. The deserialise
			// action warps the capybara to the marker's transform and makes it unsure.
			var feedCapybaraQuest = _questManager.AddQuest(new QuestFeedCapybara("FeedCapybara", 3, capybaraHungryAtCave, _capybaraRoot))
				.AddPrerequisite(day3StartExtras)
				.RegisterOnCompleteAction(()=> {
					_journalManager.AddDiaryState(3, DiarySubsection.Capybara, DiaryEntryState.FirstPageDiscovered | DiaryEntryState.SecondPageDiscovered, _capybaraRoot.Capybara.FeedbackPosition);

					_capybaraAI.SetFriendshipLevel(3, true);
				
					_journalManager.CompleteToDoObjective("PickFruit");
				})
				.RegisterOnCompleteDeserialiseAction(() => {
					_capybaraAI.SetFriendshipLevel(3, false);
				
					_capybaraRoot.Capybara.WarpToPosition(capybaraHungryAtCave.transform);
					_capybaraAI.SetUnsure();
				});

			var unlockCramersRoot = day3Root.SearchForNamedChild("QuestCramers88Root");
			var unlockCramers88Quest = _questManager.AddQuest(new QuestUnlockAndDocumentButterfly("UnlockCramers88", 3, _dataManager, _butterflyManager, _journalManager, _godRayFactory, "Cramers88", null, unlockCramersRoot))
				.AddPrerequisite(feedCapybaraQuest);

			// Photographing the passion flower is the third prerequisite of the big tree path.
			var passionFlowerQuest = _questManager.AddQuest(new QuestPhotoSubjectCaptured("PhotographPassion", 3, CameraSubject.PassionFlower, _cameraManager))
				.AddPrerequisite(day3StartExtras);
			
			var bigTreePathRoot = day3Root.SearchForNamedChild("QuestBigTreePathRoot");
			// Opens only after the queen pair, Cramers88 and the passion flower photo are all
			// done, and ticks ClearHillPath.
			var bigTreePathUnlocked = _questManager.AddQuest(new QuestUnlockPath("BigTreePath", 3, true, _audioManager, _pathing, _player, _viewportManager, bigTreePathRoot, new MapLocations[]{MapLocations.BigTree, MapLocations.BigTreePath}, _hintFactory, false))
				.AddPrerequisite(unlockQueenButterfly)
				.AddPrerequisite(unlockCramers88Quest)
				.AddPrerequisite(passionFlowerQuest)
				.RegisterOnCompleteAction(() => {
					_journalManager.CompleteToDoObjective("ClearHillPath");
				})
				.RegisterOnCompleteDeserialiseAction(() => {
				
				});

			
			
		

			// Day three's fire follows the big tree path and, unlike days one, two, four and five,
			// ticks no to-do objective.
			var fireplaceLightDay3 = _questManager.AddQuest(new QuestWaitForObjectClick("Day3LightFire", 3, _sceneSettings.MissionFireplaceBuilder, false, _godRayFactory))
				.AddPrerequisite(bigTreePathUnlocked)
				.RegisterOnActivateAction(() => {
					_sceneSettings.MissionFireplaceBuilder.EnableClick(true);
					_sceneSettings.MissionFireplaceBuilder.IsFireBurning = false;
				})
				.RegisterOnCompleteAction(() => {
					_sceneSettings.MissionFireplaceBuilder.EnableClick(false);
					_sceneSettings.MissionFireplaceBuilder.IsFireBurning = true;
				});

			
			// Devil Butterfly
			var hornedDevilRoot = day3Root.SearchForNamedChild("QuestHornedDevilRoot");
			// Both devils register with this invisible attraction object during activation.
			var hornedDevilAttraction = hornedDevilRoot.SearchForNamedChild<AttractionObject>("InvisibleAttractionObject_HornedDevil");
			ButterflyInstance devilMale = null;
			ButterflyInstance devilFemale = null;
			
			QuestUnlockAndDocumentButterfly unlockHornedDevil = null;
			// Uses the same declare-then-assign pattern as the queen node. Activation spawns both
			// butterflies, parks each at its own start spot, registers each with the attraction
			// and sets both to FlyingAttraction.
			unlockHornedDevil = (QuestUnlockAndDocumentButterfly)_questManager.AddQuest(new QuestUnlockAndDocumentButterfly("UnlockHornedDevil", 3, _dataManager, _butterflyManager, _journalManager, _godRayFactory, "FemaleDevil|MaleDevil", null, hornedDevilRoot, null))
				.AddPrerequisite(unlockQueenButterfly)
				.AddPrerequisite(unlockCramers88Quest)
				.RegisterOnActivateAction(() => {
					
					devilMale = _butterflyManager.AddButterfly("MaleDevil");

					var startRestingSpot = hornedDevilRoot.SearchForNamedChild("StartMaleSpot");
					devilMale.Controller.transform.SetParent(startRestingSpot);
					devilMale.Controller.transform.localPosition = Vector3.zero;
					devilMale.Controller.transform.localRotation = Quaternion.identity;
					hornedDevilAttraction.RegisterAttraction(devilMale.Controller);
					devilMale.Controller.AI.SetCurrentAction(ButterflyAI.ButterflyActions.FlyingAttraction);

					// Each butterfly has its own flag, so TriggerButterflyObserved runs at most
					// twice per activation: once on the first focus of the male and once on the
					// first focus of the female.
					bool maleObserved = false;
					devilMale.Controller.OnViewFocused += ((observable, observeTime) => {
						if ( !maleObserved ){
							Debug.LogFormat("Devil MaleObserved");
							maleObserved = true;
							unlockHornedDevil.TriggerButterflyObserved();
						}
					});
				
					
					devilFemale = _butterflyManager.AddButterfly("FemaleDevil");

					var startFemaleRestingSpot = hornedDevilRoot.SearchForNamedChild("StartFemaleSpot");
					devilFemale.Controller.transform.SetParent(startFemaleRestingSpot);
					devilFemale.Controller.transform.localPosition = Vector3.zero;
					devilFemale.Controller.transform.localRotation = Quaternion.identity;
					hornedDevilAttraction.RegisterAttraction(devilFemale.Controller);
					devilFemale.Controller.AI.SetCurrentAction(ButterflyAI.ButterflyActions.FlyingAttraction);

					bool femaleObserved = false;
					devilFemale.Controller.OnViewFocused += ((observable, observeTime) => {
						if ( !femaleObserved ){
							Debug.LogFormat("Devil FemaleObserved");
							femaleObserved = true;
							unlockHornedDevil.TriggerButterflyObserved();
						}
					});

				})
				.RegisterOnCompleteAction(() => {
					_journalManager.CompleteToDoObjective("FindFlirtingMoths");

					// On completion, each devil that is not in RestingAttraction turns Unsure. The
					// null checks cover devils that were never spawned because the activate action
					// did not run.
					if ( devilMale != null && devilMale.Controller.AI.CurrentAction != ButterflyAI.ButterflyActions.RestingAttraction ){
						devilMale.Controller.AI.SetCurrentAction(ButterflyAI.ButterflyActions.Unsure);
					}
					if ( devilFemale != null && devilFemale.Controller.AI.CurrentAction != ButterflyAI.ButterflyActions.RestingAttraction ){
						devilFemale.Controller.AI.SetCurrentAction(ButterflyAI.ButterflyActions.Unsure);
					}
				
				})
				.RegisterOnCompleteDeserialiseAction(() => {
					// Unlike the complete action, deserialising sets each existing devil to Unsure
					// without checking RestingAttraction.
					if ( devilMale != null ){
						devilMale.Controller.AI.SetCurrentAction(ButterflyAI.ButterflyActions.Unsure);
					}
					if ( devilFemale != null ){
						devilFemale.Controller.AI.SetCurrentAction(ButterflyAI.ButterflyActions.Unsure);
					}
				});
			
			// A teleport to BigTree counts only after the queen pair, Cramers88 and the true-flag
			// to-do check are done.
			var day3HillUnlocked = _questManager.AddQuest(new QuestWaitForTeleport("ExploreHillDay3", 3, _teleportManager, _journalManager, MapLocations.BigTree))
				.AddPrerequisite(unlockQueenButterfly)
				.AddPrerequisite(unlockCramers88Quest)
				.AddPrerequisite(day3ToDoComplete)
				.RegisterOnCompleteAction(() => {
					_journalManager.CompleteToDoObjective("ExploreHill");
				})
				.RegisterOnCompleteDeserialiseAction(() => {
				
				});
				
			// Day three's night is CloudyNight. It depends on the path and the to-do check, not on
			// the fire, and the night to-do check follows it.
			var setDarkQuestDay3 = _questManager.AddQuest(new QuestSetTimeOfDay("Night3", 3, _weatherManager, TimeOfDay.CloudyNight))
				.AddPrerequisite(bigTreePathUnlocked)
				.AddPrerequisite(day3ToDoComplete);

			var day3NightToDo = _questManager.AddQuest(new QuestToDoItemsCompleted("NightToDo3", 3, _journalManager, false))
				.AddPrerequisite(setDarkQuestDay3);

			// Available from day three's start. No other node lists it as a prerequisite.
			var day3StartChair = _questManager.AddQuest(new QuestSitOnChair("SitOnChair3", 3, _chairMove, _journalManager, _weatherManager))
				.AddPrerequisite(day3StartExtras);
			
			var day3QuestEnd = _questManager.AddQuest(new QuestEndOfDaySequence("EndOfDay3", 3, _tent, _screenFade, _player, _journalManager, _pointerManager, _toolManager, _endOfDayCanvas, _journalModel, _audioManager, _camera, _sceneChanger))
				.AddPrerequisite(unlockHornedDevil)
				.AddPrerequisite(day3NightToDo)
				.RegisterOnCompleteAction(()=> {
					_questManager.CompleteQuest(setDarkQuestDay3);
				})
				.RegisterOnCompleteDeserialiseAction(() => {
				
				});
			
			
			return day3QuestEnd;
		}

		/// <summary>
		/// Builds the storm day. Rain starts at the reset and is restarted with higher arguments as
		/// butterflies are found, a thunder scare sends the capybara running, and the campsite is
		/// wrecked after the bullseye moth. The night ends with the lantern rehung and the capybara
		/// petted to sleep, and the end-of-day node is returned for day five.
		/// </summary>
		private QuestNode BuildDay4Quests(QuestNode startQuest)
		{
			var day4StartScreen = _questManager.AddQuest(new QuestDisplayDayIntro("DayIntro4", 4, _player, _screenFade, _teleportManager, _postDayOneStartPoint, _tent))
				.AddPrerequisite(startQuest);

			// Rain is turned on and the toucan hidden. StartRainEffect's second argument goes from
			// 1 here to 2 after the Leafwing and 3 at StormNight, before Night4StormFades switches
			// rain off.
			var day4StartExtras = _questManager.AddQuest(new QuestNode("Day4Start", 4))
				.RegisterOnCompleteAction(() => {
					_worldData.CurrentDay = 4;
					_capybaraAI.Reboot();
				
					_weatherManager.StartRainEffect(true, 1, false);
					_toucanRoot.ShowToucan(false);
					
					_sceneSettings.MissionFireplaceBuilder.EnableClick(false);
					_sceneSettings.MissionFireplaceBuilder.IsFireBurning = false;
				})
				.AddPrerequisite(day4StartScreen);

			var day4ToDoComplete = _questManager.AddQuest(new QuestToDoItemsCompleted("ToDoDay4", 4, _journalManager, true))
				.AddPrerequisite(day4StartExtras);
			
			var day4Root = _sceneSettings.QuestsRootNode.SearchForNamedChild("QuestDay4Root");
			// Day four's daytime node uses StormDay, not Day.
			var day4Daytime = _questManager.AddQuest(new QuestSetTimeOfDay("Day4Daytime", 4, _weatherManager, TimeOfDay.StormDay))
				.AddPrerequisite(day4StartExtras)
				.RegisterOnActivateAction(() => {
					_journalManager.AddNewDayEntries(4);
					_player.StartCoroutine(NewDayStart());
				});
			
			// Its only prerequisite is the node passed in from day three, not day four's start
			// node.
			var day4RevealAllPaths = _questManager.AddQuest(new QuestTeleportAllPaths("TeleportAllPaths", 4, _teleportManager, _journalManager))
				.AddPrerequisite(startQuest);
			
			// The capybara stands at the campsite end of the big tree path at friendship 3. Once
			// observed, it walks to BigTreeRest and sleeps. The thunder scare below can also mark
			// this node complete.
			var capybaraHighPath = _questManager.AddQuest(new QuestWaitForObjectObserved( "Day4CapybaraHighPath", 4, _capybaraRoot.Capybara.GetComponent<ViewObservableObject>()))
				.AddPrerequisite(day4StartExtras)
				.RegisterOnActivateAction(() => {
					_capybaraAI.SetFriendshipLevel(3);
					_capybaraAI.WarpToPointOfInterest(PointsOfInterest.CampsiteBigTreePath);
					_capybaraAI.SetStanding(true);
				})
				.RegisterOnCompleteAction(() => {
					_capybaraAI.SetWalkToPointOfInterest(PointsOfInterest.BigTreeRest, false, () => {
						_capybaraAI.SetSleeping(true);
					});
				})
				.RegisterOnCompleteDeserialiseAction(() => {
					_capybaraAI.SetFriendshipLevel(3, false);
					_capybaraAI.WarpToPointOfInterest(PointsOfInterest.BigTreeRest);
					_capybaraAI.SetSleeping(true);
				});
			
			var unlockLeafwingRoot = day4Root.SearchForNamedChild("QuestLeafwingRoot");
			var leafWingUnlockedQuest = _questManager.AddQuest(new QuestUnlockAndDocumentButterfly("UnlockLeafwing", 4, _dataManager, _butterflyManager, _journalManager, _godRayFactory, "Leafwing", null, unlockLeafwingRoot))
				.AddPrerequisite(day4StartExtras)
				.RegisterOnCompleteAction(() => {
					_weatherManager.StartRainEffect(true, 2, true);
				});

			// Five seconds after the Leafwing unlock, a one-second node flashes lightning on
			// activation and scares the capybara on completion.
			var delayCapyFrightQ = _questManager.AddQuest(new QuestWaitTime("Day4CapybaraScareDelay", 4, 5f))
				.AddPrerequisite(leafWingUnlockedQuest);
			
			// The return value is not stored because no other node depends on this one.
			_questManager.AddQuest(new QuestWaitTime("Day4CapybaraThunderScare", 4, 1f))
				.AddPrerequisite(delayCapyFrightQ)
				.RegisterOnActivateAction(() => {
					_weatherManager.PlayLightningFlash(0.5f, 1f);
				})
				.RegisterOnCompleteAction(()=> {
					// The high-path node is set complete if it is not complete yet, so the scare
					// takes over whether or not the player ever looked at the capybara. The
					// capybara then becomes afraid, runs to QuestDay4Runaway and sleeps.
					if ( !capybaraHighPath.IsComplete ){
						capybaraHighPath.IsComplete = true;
					}

					_capybaraAI.SetAfraid(0);
					_capybaraAI.SetWalkToPointOfInterest(PointsOfInterest.QuestDay4Runaway, true, () => {
						_capybaraAI.SetSleeping(true);
					});
				})
				.RegisterOnCompleteDeserialiseAction(()=> {
					// The same forced completion happens on deserialise, then the capybara is
					// warped to the runaway spot asleep instead of walking there.
					if ( !capybaraHighPath.IsComplete ){
						capybaraHighPath.IsComplete = true;
					}

					_capybaraAI.WarpToPointOfInterest(PointsOfInterest.QuestDay4Runaway);
					_capybaraAI.SetSleeping(true);
				});
			
			var unlockSulphurRoot = day4Root.SearchForNamedChild("QuestSulphurRoot");
			// Sulphur is unlocked through QuestUnlockButterflyOnDeformable once the StormDay node
			// is reached.
			var sulphurUnlockedQuest = _questManager.AddQuest(new QuestUnlockButterflyOnDeformable("UnlockSulphur", 4, _dataManager, _butterflyManager, _journalManager, _godRayFactory, "Sulphur", null, unlockSulphurRoot))
				.AddPrerequisite(day4Daytime);


			// StormNight needs Leafwing, Sulphur and the true-flag to-do check. Its completion
			// restarts rain with a second argument of 3.
			var day4EveningSetup = _questManager.AddQuest(new QuestSetTimeOfDay("Night4", 4, _weatherManager, TimeOfDay.StormNight))
				.AddPrerequisite(leafWingUnlockedQuest)
				.AddPrerequisite(sulphurUnlockedQuest)
				.AddPrerequisite(day4ToDoComplete)
				.RegisterOnCompleteAction(() => {
					_weatherManager.StartRainEffect(true, 3, true);
				});

			var day4NightToDoComplete = _questManager.AddQuest(new QuestToDoItemsCompleted("ToDoNight4", 4, _journalManager, false))
				.AddPrerequisite(day4ToDoComplete);

			
		
			var bullsEyeRoot = day4Root.SearchForNamedChild("QuestBullseyeRoot");
			// Has the same three prerequisites as StormNight. The campsite destruction waits on
			// this node.
			var bullsEyeMothUnlocked = _questManager.AddQuest(new QuestUnlockAndDocumentButterfly("UnlockBullseye", 4, _dataManager, _butterflyManager, _journalManager, _godRayFactory, "BullseyeMoth", null, bullsEyeRoot))
				.AddPrerequisite(leafWingUnlockedQuest)
				.AddPrerequisite(sulphurUnlockedQuest)
				.AddPrerequisite(day4ToDoComplete);

			// Two-second gap between the moth unlock and the campsite destruction.
			const float duration = 2f;
			var day4CampsiteDestructionDelay = _questManager.AddQuest(new QuestWaitTime("Day4DestructionDelay", 4, duration))
				.AddPrerequisite(bullsEyeMothUnlocked);

			
			// Because of the bracket placement, the actions are registered on the
			// QuestCampDestruction object before it reaches AddQuest, and the prerequisite is
			// added to the result afterwards. Activation flashes lightning with arguments 0.1 and
			// 1.5.
			var campsiteDestruction = _questManager.AddQuest(new QuestCampDestruction("CampDestruction", 4, _audioManager, _godRayFactory, _campsiteRoot)
				.RegisterOnActivateAction(() => {
					
					_weatherManager.PlayLightningFlash(0.1f, 1.5f);
				})
				.RegisterOnCompleteAction(()=> {
					
				}))
				.AddPrerequisite(day4CampsiteDestructionDelay);
				
			// The same hanger lookups as on day two are repeated here, because day two's locals
			// belong to another method.
			var hangerDropTarget = _campsiteRoot.SearchForNamedChild<DropTarget>("Hanger");
			var godRayTransform = hangerDropTarget.transform.SearchForNamedChild("DropGodrayPosition");

			// Activation resets the lantern to LanternStartPosition under the campsite root rather
			// than under the day two quest root. Unlike day two, both completion and deserialise
			// hang the lantern and switch its light on, and dragging is left enabled.
			var fourthNightLantern = _questManager.AddQuest(new QuestLightLantern("FourthNightLantern", 4, _lantern, true, godRayTransform.position, _godRayFactory))
				.AddPrerequisite(bullsEyeMothUnlocked)
				.RegisterOnActivateAction(() => {
					// Attach the lantern to the right position
					var startPosition = _campsiteRoot.SearchForNamedChild("LanternStartPosition");

					_lantern.transform.SetParent(startPosition);
					_lantern.transform.localPosition = Vector3.zero;
					_lantern.transform.localRotation = Quaternion.identity;

					_lantern.IsAttached = false;
				})
				.RegisterOnCompleteAction(() => {
					hangerDropTarget.OnTargetDrop(new Vector3(), _lantern);
					_lantern.EnableLight(true);
				})
				.RegisterOnCompleteDeserialiseAction(()=> {
					hangerDropTarget.OnTargetDrop(new Vector3(), _lantern);
					_lantern.EnableLight(true);
				});

			// Opens once the camp is wrecked and the lantern is hung. Rain is switched off on both
			// activation and completion, and activation also ticks TidyCampsite.
			var clearSkiesMidDay4 = _questManager.AddQuest(new QuestSetTimeOfDay("Night4StormFades", 4, _weatherManager, TimeOfDay.Night))
				.AddPrerequisite(campsiteDestruction)
				.AddPrerequisite(fourthNightLantern)
				.RegisterOnActivateAction(() => {
					_journalManager.CompleteToDoObjective("TidyCampsite");
					_weatherManager.StartRainEffect(false, 1, false); 
				})
				.RegisterOnCompleteAction(()=> {
					_weatherManager.StartRainEffect(false, 1, false); 
				});

			// Clicking the camp chair target completes this node. The two trailing nulls fill the
			// delegate slots that FourthDayLightFire below fills with lambdas.
			var sitOnStool = _questManager.AddQuest(new QuestWaitForObjectClick("DestructionSitOnStool", 4, _chairMove, true, _godRayFactory, null, null))
				.AddPrerequisite(campsiteDestruction)
				.AddPrerequisite(fourthNightLantern)
				.RegisterOnCompleteAction(() => {
				
					// The capybara appears at the tent hiding spot with interrupts off, walks to
					// the lantern location and sits. Interrupts come back on only when that walk
					// finishes.
					_capybaraAI.WarpToPointOfInterest(PointsOfInterest.CampsiteTentHiding);
					_capybaraAI.AllowInterrupts(false);
					_capybaraAI.SetWalkToVector(_capybaraRoot.GetPointOfInterestLocation(PointsOfInterest.CampsiteLantern).transform.position, false, () => {
						_capybaraAI.SetSitting(true, true);
						_capybaraAI.AllowInterrupts(true);
					});
					_journalManager.CompleteToDoObjective("SitRelaxDay4");
				})
				.RegisterOnCompleteDeserialiseAction(() => {
					// Unlike most deserialise actions in this method, this one replays the walk
					// instead of warping to the final position.
					_capybaraAI.WarpToPointOfInterest(PointsOfInterest.CampsiteTentHiding);
					_capybaraAI.AllowInterrupts(false);
					_capybaraAI.SetWalkToVector(_capybaraRoot.GetPointOfInterestLocation(PointsOfInterest.CampsiteLantern).transform.position, false, () => {
						_capybaraAI.SetSitting(true, true);
						_capybaraAI.AllowInterrupts(true);
					});
				});
			
			// Activation shows the petting hint for 8 seconds. Completion fades it, sets
			// friendship 4 and puts the capybara to sleep. The diary feedback uses the capybara's
			// transform position, where days one to three use FeedbackPosition.
			var petCapybaraToSleep = _questManager.AddQuest(new QuestPetCapybaraToSleep("PetCapybaraToSleep", 4, _capybaraAI))
				.AddPrerequisite(sitOnStool)
				.RegisterOnActivateAction(() => {
					_hintUI.DisplayHint("HINT_PET_BARBARA", true, null, 8f);
				})
				.RegisterOnCompleteAction(() => {
					_hintUI.FadeOut(true);
					_capybaraAI.SetFriendshipLevel(4, true);
					_capybaraAI.SetSleeping(true);

					_journalManager.AddDiaryState(4, DiarySubsection.Capybara, DiaryEntryState.FirstPageDiscovered | DiaryEntryState.SecondPageDiscovered, _capybaraRoot.Capybara.transform.position);
				})
				.RegisterOnCompleteDeserialiseAction(()=> {
					_capybaraAI.SetFriendshipLevel(4, false);

					_capybaraAI.WarpToPointOfInterest(PointsOfInterest.CampsiteLantern);
					_capybaraAI.SetSleeping(true);
				});

			// The enable and finish logic goes in through the constructor here, instead of through
			// RegisterOnActivateAction and RegisterOnCompleteAction.
			var fireplaceLightDay4 = _questManager.AddQuest(new QuestWaitForObjectClick("FourthDayLightFire", 4, _sceneSettings.MissionFireplaceBuilder, false, _godRayFactory, () => {
					_sceneSettings.MissionFireplaceBuilder.EnableClick(true);
					_sceneSettings.MissionFireplaceBuilder.IsFireBurning = false;
				}, () => {
					_sceneSettings.MissionFireplaceBuilder.EnableClick(false);
					_sceneSettings.MissionFireplaceBuilder.IsFireBurning = true;

					_journalManager.CompleteToDoObjective("LightCampfireDay4");
				}))
				.AddPrerequisite(day4EveningSetup)
				.RegisterOnCompleteDeserialiseAction(() => {
					
				});
			
			// The end of day four waits on the petted capybara and the night to-do check.
			var day4QuestEnd = _questManager.AddQuest(new QuestEndOfDaySequence("EndOfDay4", 4, _tent, _screenFade, _player, _journalManager, _pointerManager, _toolManager, _endOfDayCanvas, _journalModel, _audioManager, _camera, _sceneChanger))
				.AddPrerequisite(petCapybaraToSleep)
				.AddPrerequisite(day4NightToDoComplete);

			return day4QuestEnd;
		}

		/// <summary>
		/// Builds the final day: a rainbow, the capybara walking to the waterfall and then to its
		/// nest, and the nest opening so the babies walk to camp. Green Banded, Sunset Morpho and
		/// White Witch are unlocked alongside. The last end-of-day node is returned to BuildQuests.
		/// </summary>
		private QuestNode BuildDay5Quests(QuestNode startQuest)
		{
			var day5PreviewScreen = _questManager.AddQuest(new QuestDisplayDayIntro("DayIntro5", 5, _player, _screenFade, _teleportManager, _postDayOneStartPoint, _tent))
				.AddPrerequisite(startQuest);

			// Capybara interrupts are turned off for the scripted walks and come back on when the
			// mother reaches the tent. The lantern is re-enabled unlit, and the toucan hidden on
			// day four is shown again.
			var day5StartExtras = _questManager.AddQuest(new QuestNode("Day5Start", 5))
				.AddPrerequisite(day5PreviewScreen)
				.RegisterOnCompleteAction(() => {
					_worldData.CurrentDay = 5;
					_capybaraAI.Reboot();
					
					_weatherManager.StartRainEffect(false, 1, false);
					_capybaraAI.AllowInterrupts(false);
					
					_lantern.gameObject.SetActive(true); // Enable lanter for day 5,
					_lantern.EnableLight(false);

					_toucanRoot.ShowToucan(true);
					
					_sceneSettings.MissionFireplaceBuilder.EnableClick(false);
					_sceneSettings.MissionFireplaceBuilder.IsFireBurning = false;
				});

			var day5ToDoComplete = _questManager.AddQuest(new QuestToDoItemsCompleted("ToDoDay5", 5, _journalManager, true))
				.AddPrerequisite(day5StartExtras);
			
			var campRoot = _sceneSettings.QuestsRootNode.SearchForNamedChild("QuestDay5Root");
			// EnableRainbow's second argument is true on activation and false on deserialise.
			// Dusk5 later turns the rainbow off with the same pattern.
			var day5Daytime = _questManager.AddQuest(new QuestSetTimeOfDay("Day5Daytime", 5, _weatherManager, TimeOfDay.Day))
				.AddPrerequisite(day5StartExtras)
				.RegisterOnActivateAction(()=> {
					_journalManager.AddNewDayEntries(5);
					_player.StartCoroutine(NewDayStart());

					_weatherManager.EnableRainbow(true, true);
				})
				.RegisterOnCompleteDeserialiseAction(()=> {
					_weatherManager.EnableRainbow(true, false);
				});

			// The capybara walks to the waterfall puddle and sits. The last two arguments are true
			// and 0 here and for the nest walk, and false and 0 for the camp walks.
			var day5CapybaraWaterfallTrigger = _questManager.AddQuest(new QuestCapybaraWalkToLocation("Day5CapybaraWalkToWaterfall", 5, _capybaraRoot, _capybaraRoot.Capybara, PointsOfInterest.WaterfallPuddle, true, 0f))
				.AddPrerequisite(day5StartExtras)
				.RegisterOnCompleteAction(() => {
					_capybaraAI.SetSitting(true, true);
				})
				.RegisterOnCompleteDeserialiseAction(()=> {
					_capybaraAI.SetSitting(true, true);
				});
			
			// The observation check is given the capybara object itself, whereas days two and four
			// pass its ViewObservableObject component.
			var day5CapybaraObservedAtWaterfall = _questManager.AddQuest(new QuestWaitForObjectObserved("Day5CapybaraAtWaterfall", 5, _capybaraRoot.Capybara))
				.AddPrerequisite(day5CapybaraWaterfallTrigger);


			var day5CapybaraNestTrigger = _questManager.AddQuest(new QuestCapybaraWalkToLocation("Day5CapybaraWalkToBabies", 5, _capybaraRoot, _capybaraRoot.Capybara, PointsOfInterest.CapybaraNest, true, 0f))
				.AddPrerequisite(day5CapybaraObservedAtWaterfall)
				.RegisterOnCompleteAction(()=> {
					_capybaraAI.SetSleeping(true);
				});

			// This is the same nest that day one closed. Activation makes it clickable, unlocks
			// the babies and sets friendship 4. Completion opens it, sets friendship 5, adds the
			// day five diary entry at the nest and ticks GreetCapybara.
			var nestObject = campRoot.SearchForNamedChild<CampingGear>("NestAnimation");
			var day5CapybaraNestOpened = _questManager.AddQuest(new QuestWaitForObjectClick("OpenCapybaraNest", 5, nestObject, true, _godRayFactory))
				.AddPrerequisite(day5CapybaraNestTrigger)
				.RegisterOnActivateAction(()=> {
					nestObject.IsTargetable = true;
					_capybaraAI.UnlockBabies(true);
					
					_capybaraAI.SetFriendshipLevel(4);
				})
				.RegisterOnCompleteAction(()=> {
					nestObject.OpenGear(true, false);
					nestObject.IsTargetable = false;
					
					// Make the capybaras unafraid
					_capybaraAI.UnlockBabies(true);

					_capybaraAI.SetFriendshipLevel(5, true);
					_journalManager.AddDiaryState(5, DiarySubsection.Capybara, DiaryEntryState.FirstPageDiscovered | DiaryEntryState.SecondPageDiscovered, nestObject.transform.position);
				
					_journalManager.CompleteToDoObjective("GreetCapybara");
				})
				.RegisterOnCompleteDeserialiseAction(()=> {
					// OpenGear's second argument is true here and false in the complete action.
					// The diary entry is added on this path as well.
					nestObject.OpenGear(true, true);
					nestObject.IsTargetable = false;

					_capybaraAI.UnlockBabies(true);
					_capybaraAI.SetFriendshipLevel(5, false);
					_journalManager.AddDiaryState(5, DiarySubsection.Capybara, DiaryEntryState.FirstPageDiscovered | DiaryEntryState.SecondPageDiscovered, nestObject.transform.position);
				});

			// After the nest opens, the mother walks to the tent, then wakes and gets back the
			// interrupts that day five's start node disabled.
			var day5CapybaraCampTrigger = _questManager.AddQuest(new QuestCapybaraWalkToLocation("Day5CapybaraWalkToCamp", 5, _capybaraRoot, _capybaraRoot.Capybara, PointsOfInterest.CampsiteTent, false, 0f))
				.AddPrerequisite(day5CapybaraNestOpened)
				.RegisterOnCompleteAction(()=> {
					_capybaraAI.SetSleeping(false);
					_capybaraAI.AllowInterrupts(true);
				});


			const float delayTime = 1f;
			// The babies start one second after the nest opens, in parallel with the mother's
			// walk.
			var day5CapybaraCampTrigger2Delay = _questManager.AddQuest(new QuestWaitTime("Day5CapybaraBabyCampDelay", 5, delayTime))
				.AddPrerequisite(day5CapybaraNestOpened);
			
			var baby1AI = _capybaraRoot.Baby1.AI;
			var baby2AI = _capybaraRoot.Baby2.AI;

			// Baby1 leads and Baby2 follows its transform. When Baby1 arrives it wakes and becomes
			// interactive. Baby2 registers an interrupt before its own walk to CampsiteTentBaby2,
			// then turns unsure and interactive. Deserialise unlocks the babies and warps both
			// straight to their tent spots.
			var day5CapybaraCampTrigger2 = _questManager.AddQuest(new QuestCapybaraWalkToLocation("Day5CapybaraWalkToCamp2", 5, _capybaraRoot, _capybaraRoot.Baby1, PointsOfInterest.CampsiteTentBaby1, false, 0f))
				.AddPrerequisite(day5CapybaraCampTrigger2Delay)
				.RegisterOnActivateAction(()=> {
					baby2AI.SetFollowTransform(_capybaraRoot.Baby1.transform);
				})
				.RegisterOnCompleteAction(()=> {
					baby1AI.SetSleeping(false);
					baby1AI.EnableInteraction(true);
					
					baby2AI.RegisterInterrupt();
					baby2AI.SetWalkToPointOfInterest(PointsOfInterest.CampsiteTentBaby2, false, ()=> {
						baby2AI.SetUnsure();
						baby2AI.EnableInteraction(true);
					});
				})
				.RegisterOnCompleteDeserialiseAction(()=> {
					_capybaraAI.UnlockBabies(true);

					baby1AI.WarpToPointOfInterest(PointsOfInterest.CampsiteTentBaby1);
					baby1AI.SetSleeping(false);
					
					baby2AI.WarpToPointOfInterest(PointsOfInterest.CampsiteTentBaby2);
					baby2AI.SetUnsure();

					baby1AI.EnableInteraction(true);
					baby2AI.EnableInteraction(true);
				});
			
		
			
			var greenBandedRoot = campRoot.SearchForNamedChild("GreenBandedMothRoot");
			var greenBandedMothUnlocked = _questManager.AddQuest(new QuestUnlockAndDocumentButterfly("UnlockGreenBanded", 5, _dataManager, _butterflyManager, _journalManager, _godRayFactory, "GreenBanded", null, greenBandedRoot))
				.AddPrerequisite(day5StartExtras);

			// The unlock and the vine pull both start with the day. Pulling the vine triggers the
			// observation on the unlock node, which needs the cast to
			// QuestUnlockAndDocumentButterfly.
			var pullVineForGreenBanded = _questManager.AddQuest(new QuestPullVine("PullForGreenBanded", 5, _godRayFactory, greenBandedRoot))
				.AddPrerequisite(day5StartExtras)
				.RegisterOnCompleteAction(() => {
					((QuestUnlockAndDocumentButterfly)greenBandedMothUnlocked).TriggerButterflyObserved();
					_journalManager.CompleteToDoObjective("PullLiana");
				});

			
			var sunsetMorphoRoot = campRoot.SearchForNamedChild("QuestSunsetMorphoRoot");
			var sunsetMorphoUnlocked = _questManager.AddQuest(new QuestUnlockButterflyOnDeformable("UnlockSunsetMorpho", 5, _dataManager, _butterflyManager, _journalManager, _godRayFactory, "SunsetMorpho", null, sunsetMorphoRoot))
				.AddPrerequisite(day5StartExtras)
				.RegisterOnCompleteAction(() => {
					// If the player progressed the capybaras to their new spots, move that along.
					var tentPosition = sunsetMorphoRoot.SearchForNamedChild("CapybaraTentPosition");
					// The warps run whatever state the walk quests are in, because the Sunset
					// Morpho unlock depends only on the day's start node.
					_capybaraAI.WarpToPosition(tentPosition);
					_capybaraAI.SetSleeping(true);
					_capybaraRoot.Baby1.WarpToPointOfInterest(PointsOfInterest.CampsiteTentBaby1);
					_capybaraRoot.Baby2.WarpToPointOfInterest(PointsOfInterest.CampsiteTentBaby2);
				});

			// Dusk waits on the Sunset Morpho and the true-flag to-do check. It removes the
			// rainbow with the same true-then-false second argument used when enabling it.
			var day5Dusk = _questManager.AddQuest(new QuestSetTimeOfDay("Dusk5", 5, _weatherManager, TimeOfDay.Dusk))
				.AddPrerequisite(sunsetMorphoUnlocked)
				.AddPrerequisite(day5ToDoComplete)
				.RegisterOnActivateAction(()=> {
					_weatherManager.EnableRainbow(false, true);
				})
				.RegisterOnCompleteAction(()=> {
					_weatherManager.EnableRainbow(false, false);
				})
				.RegisterOnCompleteDeserialiseAction(()=> {
					_weatherManager.EnableRainbow(false, false);
				});
				
			var sitChair5 = _questManager.AddQuest(new QuestSitOnChair("SitOnChair5", 5, _chairMove, _journalManager, _weatherManager))
				.AddPrerequisite(day5StartExtras);
		
			var day5ToDoNightComplete = _questManager.AddQuest(new QuestToDoItemsCompleted("NightToDoItems5", 5, _journalManager, false))
				.AddPrerequisite(day5ToDoComplete);

			// The fire opens after the Sunset Morpho, and both White Witch and Night5 follow it.
			var fireplaceLighttut = _questManager.AddQuest(new QuestWaitForObjectClick("5thDayFire", 5, _sceneSettings.MissionFireplaceBuilder, false, _godRayFactory))
				.AddPrerequisite(sunsetMorphoUnlocked)
				.RegisterOnActivateAction(() => {
					_sceneSettings.MissionFireplaceBuilder.EnableClick(true);
					_sceneSettings.MissionFireplaceBuilder.IsFireBurning = false;
				})
				.RegisterOnCompleteAction(() => {
					_sceneSettings.MissionFireplaceBuilder.EnableClick(false);
					_sceneSettings.MissionFireplaceBuilder.IsFireBurning = true;

					_journalManager.CompleteToDoObjective("LightCampfireDay5");
				})
				.RegisterOnCompleteDeserialiseAction(() => {
					_sceneSettings.MissionFireplaceBuilder.EnableClick(false);
					_sceneSettings.MissionFireplaceBuilder.IsFireBurning = true;
				});
			
			var whiteWitchRoot = campRoot.SearchForNamedChild("QuestWhiteWitchRoot");
			var whiteWitchUnlocked = _questManager.AddQuest(new QuestUnlockAndDocumentButterfly("UnlockWhiteWitch", 5, _dataManager, _butterflyManager, _journalManager, _godRayFactory, "WhiteWitch", null, whiteWitchRoot))
				.AddPrerequisite(fireplaceLighttut);

			var setDarkQuestDay5 = _questManager.AddQuest(new QuestSetTimeOfDay("Night5", 5, _weatherManager, TimeOfDay.Night))
				.AddPrerequisite(fireplaceLighttut);
			
			// Like days one to three, the day five end node completes its night node through
			// QuestManager.
			var day5QuestEnd = _questManager.AddQuest(new QuestEndOfDaySequence("EndOfDay5", 5, _tent, _screenFade, _player, _journalManager, _pointerManager, _toolManager, _endOfDayCanvas, _journalModel, _audioManager, _camera, _sceneChanger))
				.AddPrerequisite(whiteWitchUnlocked)
				.AddPrerequisite(day5ToDoNightComplete)
				.RegisterOnCompleteAction(()=> {
					_questManager.CompleteQuest(setDarkQuestDay5);
				})
				.RegisterOnCompleteDeserialiseAction(()=> {
				
				});
				
			return day5QuestEnd;
		}
	
		/// <summary>
		/// Builds the day one tutorial chain: lock tools and show the book, land the Blue Morpho,
		/// photograph it, then teach turning, the shoes, teleporting and the perch. It returns the
		/// perch dismissal node, which gates the rest of day one. The landing flights, the journal
		/// entry, the teleport hint and the morpho click are side branches that the returned node
		/// does not depend on.
		/// </summary>
		private QuestNode BuildFirstTutorialQuest(QuestNode startQuest)
		{
			var tutorialRoot = _sceneSettings.QuestsRootNode.SearchForNamedChild("QuestTutorial");
			
			var firstButterflyRoot = tutorialRoot.SearchForNamedChild("QuestFirstButterflyRoot");
			var tableAttachPoint = firstButterflyRoot.SearchForNamedChild("TableAttachPoint");
			var tittleStumpAttachPoint = firstButterflyRoot.SearchForNamedChild("StumpAttachPoint");
		
			// The delegate runs through QuestPerformAndComplete. It disables tool switching, gives
			// the book, hides the lantern and resets the journal to day one's intro.
			QuestNode lockBookForButterflyIntro = _questManager.AddQuest(new QuestPerformAndComplete("BlueMorphoLockBookForLanding", 1, () => {
				// Disable the ability to switch tools
				_toolManager.EnableUserToolChanges(false);
				_toolManager.AddTool(UITool.Book);

				_lantern.gameObject.SetActive(false); // Used on Day 2 and beyond

				_journalManager.AddNewDayEntries(1);
				_journalManager.ResetBookToIntro();
			})).AddPrerequisite(startQuest);
			
			// Some of the delegates below rely on _mainMorpho having been instantiated once, initialisation is compacted later in the list
			QuestNode journalDiscoverActionDoneAndLocked = _questManager.AddQuest(new QuestBookTutorial("SwipePage", 1, _journalManager, _journalModel, _hintUI, _pointerManager, _toolManager, _player, _worldData, GetMainMorpho())).AddPrerequisite(lockBookForButterflyIntro)
				.RegisterOnCompleteAction(() => {
					GetMainMorpho();
					
					// The table becomes the morpho's favourite landing spot, then the morpho is
					// detached from its parent and activated.
					_mainMorpho.Controller.AI.FavouriteLandingSpot = tableAttachPoint;
					_mainMorpho.Controller.DetachFromParent(true);
					_mainMorpho.Controller.gameObject.SetActive(true);
					
					_bookInstructions.ShowAllInstructions();
					_toolManager.AddTool(UITool.Book);
				});
				
			
			// Perch interaction from here on out
			var perchObject = firstButterflyRoot.SearchForNamedChild("InspectStick");

			// The method group GetMainMorpho is passed here instead of its result, so the quest
			// fetches the butterfly itself. The last argument is the journal's InspectionPoint for
			// index 0, tableAttachPoint for index 1 and tittleStumpAttachPoint for index 2.
			var waitForButterflyToLandOnTable = _questManager.AddQuest(new QuestButterflyTravelOnFlightPath("BlueMorphoBookLanding", 1, GetMainMorpho, firstButterflyRoot, false, 0, _journalManager.InspectionPoint)).AddPrerequisite(lockBookForButterflyIntro)
				.RegisterOnCompleteAction(() => {
					if ( _mainMorpho != null ){
						_mainMorpho.Controller.transform.SetParent(firstButterflyRoot);
					}
				})
				.RegisterOnCompleteDeserialiseAction(() => {
				
				});

			var addFirstButterflyToJournal = _questManager.AddQuest(new QuestPerformAndComplete("BlueMorphoAddToJournal", 1, ()=> {
				
				// Uses Vector3.zero as the feedback position when no morpho exists, then
				// re-renders the journal pages.
				_journalManager.AddButterflyDiscoveryByID("BlueMorpho", _mainMorpho != null ? _mainMorpho.Controller.transform.position : Vector3.zero);
				_journalManager.RenderPages();
			})).AddPrerequisite(waitForButterflyToLandOnTable);

			// The bag flight waits on the book tutorial, not on the table landing.
			var blueMorphoFlyToBag = _questManager.AddQuest(new QuestButterflyTravelOnFlightPath("BlueMorphoLandingBag", 1, GetMainMorpho, _sceneSettings.QuestFirstButterflyRoot, true, 1, tableAttachPoint)).AddPrerequisite(journalDiscoverActionDoneAndLocked);
		
			// Held outside the delegates so completion actions can destroy what activation actions
			// created.
			HintText perchPickUpHint = null;
			GodRay godRay = null;

			// On deserialise, the transition camera model is destroyed instead of ticking the
			// to-do.
			var blueMorphoPhotographed = _questManager.AddQuest(new QuestFirstButterflyPhotoExploration("PhotographMorpho", 1, "BlueMorpho", _journalManager, _toolManager, _sceneSettings, _hintFactory, _butterflyManager))
				.AddPrerequisite(journalDiscoverActionDoneAndLocked)
				.RegisterOnCompleteAction(()=> {
					_journalManager.CompleteToDoObjective("PhotoButterfly");
				})
				
				.RegisterOnCompleteDeserialiseAction(()=> {
					_cameraModel.DestroySelf();
				});

			var blueMorphoFlyToTreeStump = _questManager.AddQuest(new QuestButterflyTravelOnFlightPath("FlyToStump", 1, GetMainMorpho, firstButterflyRoot, true, 2, tittleStumpAttachPoint)).AddPrerequisite(blueMorphoPhotographed);
			
			// Completion shows the camera discovery hint and grants the Teleport tool. Deserialise
			// grants the tool without the hint.
			var dismissCameraQuest = _questManager.AddQuest(new QuestWaitForToolChange("DismissCamera", 1, _toolManager, UITool.Camera)).AddPrerequisite(blueMorphoPhotographed)
				.RegisterOnCompleteAction(() => {
					_hintUI.DisplayHint("CAMERA_DISCOVERY", true);
					_toolManager.AddTool(UITool.Teleport);
				})
				.RegisterOnCompleteDeserialiseAction(()=> {
					_toolManager.AddTool(UITool.Teleport);
				});

			
			// Activation shows a turn hint for 6 seconds, and completion fades it when _hintUI
			// tests true.
			var turnTool = _questManager.AddQuest(new QuestWaitForTeleportTurn("WaitForTurn", 1, _teleportManager, _pathing)).AddPrerequisite(dismissCameraQuest)
				.RegisterOnActivateAction(() => {
					_hintUI.DisplayHint("HINT_TURN", false, null, 6f);
				})
				.RegisterOnCompleteAction(() => {
					if (_hintUI)
					{
						_hintUI.FadeOut(false);
					}
				});
			
			var shoes = firstButterflyRoot.SearchForNamedChild<ClickableObject>("Shoes");
			// The shoes are made untargetable while building, so they cannot be clicked before the
			// turn tutorial activates this node.
			shoes.IsTargetable = false;
			HintText shoesHint = null;
				
			var waitToPickUpShoesQuest = _questManager.AddQuest(new QuestWaitForObjectClick("WaitToPickUpShoes", 1, shoes, false, _godRayFactory)).AddPrerequisite(turnTool)
				.RegisterOnActivateAction(() => {
					if (_hintUI)
					{
						_hintUI.DisplayHint("HINT_TURN2", true);
					}		
					
					shoes.IsTargetable = true;

					shoesHint = _hintFactory.Create("Put on Shoes", true, shoes.transform, Vector3.up, new Vector3(2.5f, 1f, 1f));
					shoes.transform.SearchForNamedChild<ParticleSystem>("Particle System").Play();
				})
				.RegisterOnCompleteAction(() => {
					// Physically move the player onto the starting spot
					_player.MovePlayer(shoes.transform.position, MapLocations.Camp, MovementDisplayMethod.Instant);
					_audioManager.PlayOneShot("event:/SFX/World Sounds/PutOnBoots", shoes.transform.position);
					// Reopens the Camp path that SetInitialState blocked. The deserialise action
					// repeats this and also removes the shoes.
					_pathing.SetPathBlocked(MapLocations.Camp, false);
					
					if (shoesHint != null) {
						shoesHint.Destroy();
						shoesHint = null;
					}
					// Fields are nulled after destruction, so the shared captured variable stops
					// the deserialise action from destroying the shoes a second time.
					if (shoes != null) {
						UnityEngine.Object.Destroy(shoes.gameObject);
						shoes = null;
					}

					if (_hintUI)
					{
						_hintUI.FadeOut(false);
					}
				})
				.RegisterOnCompleteDeserialiseAction(()=> {
				
					// Need to ensure logic is the same at the end of this quest
					_pathing.SetPathBlocked(MapLocations.Camp, false);
					if ( shoes != null ){
						UnityEngine.Object.Destroy(shoes.gameObject);
						shoes = null;
					}
				});


			// Follows the shoes, but no node depends on it. It only shows and clears the teleport
			// hint.
			var waitForTeleportMovementQuest = _questManager.AddQuest(new QuestWaitForTeleport("WaitForTeleportMovement", 1, _teleportManager, _journalManager))
				.RegisterOnActivateAction(() => {
					if (_hintUI)
					{
						_hintUI.DisplayHint("HINT_TELEPORT", false);
					}		
				})
				.RegisterOnCompleteAction(() => {
					if (_hintUI)
					{
						_hintUI.FadeOut(false);
					}
				})
				.AddPrerequisite(waitToPickUpShoesQuest);
		
			
			// Completes once the InspectStick tool is selected. The floating hint is anchored to
			// perchObject's HintPosition child when perchObject was found. Deserialise hides the
			// perch object.
			var showPerch = _questManager.AddQuest(new QuestSelectTool ("BlueMorphoGrabPerchTool", 1, UITool.InspectStick, null, _audioManager, _toolManager)).AddPrerequisite(waitToPickUpShoesQuest)
				.RegisterOnActivateAction(() => {
					// Display the perch ground hint			
					if (perchObject != null ){
						perchPickUpHint = _hintFactory.Create("Pick up perch", true, perchObject.Find("HintPosition"), Vector3.zero, new Vector3(2.5f, 1f, 1f));
					}
				})
				.RegisterOnCompleteAction(() => {
					if ( perchPickUpHint != null ){
						perchPickUpHint.Destroy();
						perchPickUpHint = null;
					}

					_journalManager.CompleteToDoObjective("ButterflyPerch");
				})
				.RegisterOnCompleteDeserialiseAction(() => {
					perchObject.gameObject.SetActive(false);
				});
			
			// Waits for a click on the morpho returned by GetMainMorpho. Activation adds a god ray
			// at its position; completion fades the ray and replaces the perch-use hint with the
			// release hint for 8 seconds.
			var touchMorpho = _questManager.AddQuest(new QuestWaitForButterflyClick("MorphoHasBeenClicked", 1, GetMainMorpho)).AddPrerequisite(showPerch)
				.RegisterOnActivateAction(() => {
					if ( _hintUI ) {
						_hintUI.DisplayHint("HINT_PERCH_USE", false);
					}
					
					if ( _mainMorpho != null ){
						godRay = _godRayFactory.Create(_mainMorpho.Controller.transform.position);
					}
				})
				.RegisterOnCompleteAction(() => {
					if ( _hintUI ) {
						_hintUI.FadeOut(true);
						_hintUI.DisplayHint("HINT_PERCH_RELEASE", false, null, 8f);
					}
					
					if ( godRay != null ){
						godRay.FadeAndDestroy();
						godRay = null;
					}
				})
				.RegisterOnCompleteDeserialiseAction(()=> {
				
				});
			
			// Both this inspection wait and the morpho click follow the perch tool, but only this
			// one leads to the returned node.
			var dismissPerch = _questManager.AddQuest(new QuestWaitForButterflyInspection("ButterflyInspectionWait", 1, _butterflyManager, _journalManager)).AddPrerequisite(showPerch);
			
			// Completion fades the current hint and shows PERCH_DISCOVERY. Deserialise registers
			// the Blue Morpho with the journal through PostDeserialiseButterfly.
			var perchTutorialPageCompleted = _questManager.AddQuest(new QuestWaitForToolChange("DismissInspectStick", 1, _toolManager, UITool.InspectStick)).AddPrerequisite(dismissPerch)
				.RegisterOnActivateAction(() => {
					if (_hintUI)
					{
						_hintUI.FadeOut(true);
						_hintUI.DisplayHint("HINT_PERCH_DISMISS", false);
					}						
				})
				.RegisterOnCompleteAction(() => {
					if (_hintUI)
					{
						_hintUI.FadeOut(true);
					}
					_hintUI.DisplayHint("PERCH_DISCOVERY", true);
				})
				.RegisterOnCompleteDeserialiseAction(()=> {
				
					_journalManager.PostDeserialiseButterfly("BlueMorpho", 1);
				});
			
			return perchTutorialPageCompleted;
		}

		/// <summary>
		/// Creates the Blue Morpho through ButterflyManager on the first call and returns the same
		/// instance after that. The tutorial both calls it directly and passes it to quests as a
		/// delegate.
		/// </summary>
		private ButterflyInstance GetMainMorpho()
		{
			// There's a case where the player can skip the first butterfly intro, but the blue butterfly gets re-referenced.
			if ( _mainMorpho == null ){
				_mainMorpho = _butterflyManager.AddButterfly("BlueMorpho");
			}

			return _mainMorpho;
		}

		private QuestManager				_questManager;
		private DataManager					_dataManager;
		private ButterflyManager			_butterflyManager;
		private ToolManager					_toolManager;
		private JournalManager				_journalManager;
		private SceneSettings				_sceneSettings;
		private WeatherManager				_weatherManager;
		private PathingManager				_pathing;
		private AudioManager				_audioManager;
		private WorldData					_worldData;
		private GodRay.Factory				_godRayFactory;
		private FeedbackEffect.Factory		_feedbackEffectFactory;
		private HintText.Factory			_hintFactory;
		/// <summary>
		/// Also hosts the NewDayStart coroutines.
		/// </summary>
		private Objects.PlayerRoot				_player;
		private ViewportManager				_viewportManager;
		private CharacterManager			_characterManager;
		private CapybaraRoot				_capybaraRoot;
		private Characters.Toucan.ToucanRoot				_toucanRoot;
		private HintUI						_hintUI;
		/// <summary>
		/// Cached from _capybaraRoot.Capybara.AI in Initialise.
		/// </summary>
		private CapybaraAI					_capybaraAI;
		private TeleportManager				_teleportManager;
		private PointerManager				_pointerManager;
		
		/// <summary>
		/// Hidden by the tutorial and by day one's setup, re-enabled from day two, and reparented
		/// by the lantern quests.
		/// </summary>
		private LanternDragable				_lantern;
		
		private EndOfDayCanvas				_endOfDayCanvas;
		private FadeToBlack					_screenFade;
		private JournalModel				_journalModel;
		
		private TentObject					_tent;
		private MoveTarget					_chairMove;

		/// <summary>
		/// Intro spawn point for days two to five.
		/// </summary>
		private Transform                   _postDayOneStartPoint;
		
		/// <summary>
		/// Set in BuildQuests and read only by the day one intro.
		/// </summary>
		private GameManager                 _gameManager;

		private BookInstructions			_bookInstructions;
		
		private SceneChanger				_sceneChanger;
		private CameraManager				_cameraManager;

		private CameraModel					_cameraModel;               //Storing the transition camera for now, the reference is required to end the quest.
		private Camera						_camera;
		private Transform					_campsiteRoot;

		/// <summary>
		/// Created on demand by GetMainMorpho, then reused by every tutorial quest that moves or
		/// inspects the Blue Morpho.
		/// </summary>
		private ButterflyInstance			_mainMorpho;

	
	}
}
