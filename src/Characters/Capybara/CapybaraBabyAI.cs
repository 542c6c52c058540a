/*
 * Baby capybara behaviour built on CapybaraAI. The constructor locks the controller, and three
 * inherited idle coroutines are replaced with ones that end at once. The weighted tables for
 * sitting and for choosing the next action get baby-specific entries. SitSqueak and SitPopcorn
 * drive the posture handler and audio through the controller's coroutine runner, and
 * SleepRandomTime waits in steps that stop early when Interrupt is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Runaway.RandomExtensions;
using Flutter.AI;
using Flutter.Data;
using Flutter.Enums;
using Flutter.Managers;
using Flutter.Objects;
using Flutter.UI;
using UnityEngine;

namespace Flutter.Characters.Capybara
{
  public class CapybaraBabyAI : CapybaraAI
  {
    public CapybaraBabyAI
    (
      CapybaraController controller,
      CharacterManager characterManager,
      CapybaraRoot capybaraRoot,
      PlayerRoot playerRoot,
      WorldData worldData,
      AudioManager audioManager,
       AudioController audioController,
      FeedbackEffect.Factory feedbackEffectFactory,
      PointerManager pointerManager
    ) : base(controller, characterManager, capybaraRoot, playerRoot, worldData, audioManager, audioController, feedbackEffectFactory, pointerManager, true)
    {
      // The controller creates this AI during its own injection, so the controller is marked not
      // unlocked as soon as it is built.
      _controller.IsUnlocked = false;
    }

    /// <summary>
    /// Ends immediately, so for the baby this idle takes no time and plays no animation.
    /// </summary>
    protected override IEnumerator TwitchIdle(MonoBehaviour coroutineObject)
    {
      yield break;
    }

    protected override IEnumerator LaydownPlay(MonoBehaviour coroutineObject)
    {
      yield break;
    }

    protected override IEnumerator SitLook(MonoBehaviour coroutineObject)
    {
      yield break;
    }

    protected IEnumerator SitSqueak(MonoBehaviour coroutineObject)
    {
      DebugLog("SitSqueak");
      yield return _controller.StartCoroutine(_postureHandler.StartSqueak());

      yield return new WaitForSeconds(0.5f);

      // Integer Range excludes the upper bound, so only cases 1 to 3 can be drawn. Case 3, for
      // example, waits 0.5 + 1.95 + 0.5 = 2.95 s, plus the time the posture coroutines take.
      switch (UnityEngine.Random.Range(1, 4))
      {
        case 1:
          _audioManager.PlayOneShot("event:/SFX/World Sounds/CapybaraBabySqueakShort1", _controller.transform.position);
          yield return new WaitForSeconds(0.85f);
          break;
        case 2:
          _audioManager.PlayOneShot("event:/SFX/World Sounds/CapybaraBabySqueakShort2", _controller.transform.position);
          yield return new WaitForSeconds(0.45f);
          break;
        case 3:
          _audioManager.PlayOneShot("event:/SFX/World Sounds/CapybaraBabySqueakLong", _controller.transform.position);
          yield return new WaitForSeconds(1.95f);
          break;
          default:
          break;
      }

      yield return _controller.StartCoroutine(_postureHandler.StopSqueak());
      yield return new WaitForSeconds(0.5f);
    }

    protected IEnumerator SitPopcorn(MonoBehaviour coroutineObject)
    {
      DebugLog("SitPopcorn");
      yield return _controller.StartCoroutine(_postureHandler.StartPopcorn());
      yield return new WaitForSeconds(1.0f);
      _audioManager.PlayOneShot("event:/SFX/World Sounds/CapybaraBabySqueakLong", _controller.transform.position);
      // Holds for 1.0 + 7.5 = 8.5 s in total after StartPopcorn finishes.
      yield return new WaitForSeconds(7.5f);
    }

    protected override void BuildRandomSitCoroutines()
    {
      // Built once and reused afterwards. Popcorn carries half the weight of each of the other
      // three entries.
      if ( _randomSitCoroutines == null )
      {
        _randomSitCoroutines = new WeightedCoroutine[]
        {
          new WeightedCoroutine(100, SleepRandomTime),
          new WeightedCoroutine(100, SitGroom),
          new WeightedCoroutine(100, SitSqueak),
          new WeightedCoroutine(50, SitPopcorn)
        };
      }
    }

    protected override IEnumerator SleepRandomTime(MonoBehaviour coroutineObject)
    {
      float sleepTime = UnityEngine.Random.Range(2.0f, 4.0f);
      DebugLog("Baby Doing nothing for {0} secs {1}", sleepTime, Interrupt ? "(INTERRUPT)" : string.Empty);
      // Counts down in UpdateFrequencySeconds steps. With 3.0 s and a 0.4 s step the loop runs 8
      // times and ends at -0.2, which the final log prints. Interrupt ends it at the next check
      // with time still remaining.
      while ( !Interrupt && sleepTime > 0 )
      {
        sleepTime -= UpdateFrequencySeconds;
        yield return new WaitForSeconds(UpdateFrequencySeconds);
      }
      DebugLog("Baby Finished Doing nothing for {0} secs", sleepTime);
    }

    protected override void BuildRandomNextActionCoroutines()
    {
      UnityEngine.Debug.LogFormat("BuildRandomNextActionCoroutines BabyMode");
      // Fills the table only the first time; the two actions have equal weight.
      if (_nextActionDetermination == null)
      {
        _nextActionDetermination = new WeightedAction<CapybaraActions>[]
        {
          new WeightedAction<CapybaraActions>(50, () => CapybaraActions.Sleeping),
          new WeightedAction<CapybaraActions>(50, () => CapybaraActions.Sitting)
        };
      }
    }
  }
}
