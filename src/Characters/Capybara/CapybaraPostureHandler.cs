/*
 * Drives a capybara's Unity Animator through trigger and bool parameters and tracks the posture it
 * believes the animal is in. Coroutines run on the controller's StartCoroutine, and most steps go
 * through SetAnimationTriggerAndWait, which sets a trigger and yields each frame until the
 * Animator consumes it. ChangePosture has three phases: leave a transient posture (Sleep, Walk,
 * Hungry), set a base trigger and wait until layer 0 reaches the matching idle state, then set the
 * Walk, Sleep or Hungry trigger. The flags _isStroking, _isOfferingFood and _isHungryStretching
 * carry the stroking and feeding interactions across separate calls.
 */
using System.Collections;
using UnityEngine;


namespace Flutter.Characters.Capybara
{
    public class CapybaraPostureHandler
    {
        /// <summary>
        /// Taken from the controller on first use by EnsureAnimator, so a controller whose Animator
        /// is still null at construction gets another lookup on the next helper call.
        /// </summary>
        private Animator                _animator;
        /// <summary>
        /// Polling interval in seconds for WaitForPettingAnimationsFinished and the HungryStretch
        /// countdown.
        /// </summary>
        private const float             UpdateFrequency = 0.1f;
        private CapybaraController      _controller;
        /// <summary>
        /// Gates LogFormat, DebugLogTrigger and the "still set" report in DebugCheckTriggers; the
        /// Debug.Log calls outside those helpers run regardless.
        /// </summary>
        public bool                     DebugAnimationTriggers = false;
        /// <summary>
        /// True between a successful StartStroking and the next StopStroking; a second
        /// StartStroking while true fires nothing.
        /// </summary>
        private bool                    _isStroking;
        /// <summary>
        /// True from OfferFood until StopOfferFood or EatFood; HungryStretch polls it to end its
        /// wait early.
        /// </summary>
        private bool                    _isOfferingFood;
        /// <summary>
        /// True while HungryStretch runs; OfferFood clears it, which also ends HungryStretch's
        /// countdown loop.
        /// </summary>
        private bool                    _isHungryStretching;
        /// <summary>
        /// Backing field for CurrentPosture; writing it directly skips the setter's log line.
        /// </summary>
        public CapybaraPosture          _currentPosture = CapybaraPosture.Sit;

        /// <summary>
        /// Parameter hashes; each string must match a parameter name in the Animator. IsLeft and
        /// StillPetting are used with SetBool, the rest as triggers.
        /// </summary>
        private readonly int HashWalk           = Animator.StringToHash("Walk");
        private readonly int HashStand          = Animator.StringToHash("Stand");
        private readonly int HashSit            = Animator.StringToHash("Sit");
        private readonly int HashSleep          = Animator.StringToHash("Sleep");
        private readonly int HashLaydown        = Animator.StringToHash("Laydown");
        private readonly int HashInterrupt      = Animator.StringToHash("Interrupt");
        private readonly int HashAfraid         = Animator.StringToHash("Afraid");
        private readonly int HashAfraid2        = Animator.StringToHash("Afraid2");
        private readonly int HashIsLeft         = Animator.StringToHash("IsLeft");
        private readonly int HashSitIdleLook    = Animator.StringToHash("Look");
        private readonly int HashSitIdleGroom   = Animator.StringToHash("Groom");
        private readonly int HashStrokeStart    = Animator.StringToHash("StrokeStart");
        private readonly int HashStrokeEnd      = Animator.StringToHash("StrokeEnd");
        private readonly int HashPlay           = Animator.StringToHash("Play");
        private readonly int HashEat            = Animator.StringToHash("Eat");
        private readonly int HashEatEnd         = Animator.StringToHash("EatEnd");

        private readonly int HashStillPetting   = Animator.StringToHash("StillPetting");
        private readonly int HashTwitch         = Animator.StringToHash("Twitch");
        private readonly int HashShake          = Animator.StringToHash("Shake");
        private readonly int HashHungry         = Animator.StringToHash("Hungry");
        private readonly int HashHungryStretch  = Animator.StringToHash("HungryStretch");
        private readonly int HashOfferFood      = Animator.StringToHash("OfferFood");
        private readonly int HashGraze          = Animator.StringToHash("Graze");
        private readonly int HashSqueak         = Animator.StringToHash("Squeak");
        private readonly int HashPopcorn        = Animator.StringToHash("Popcorn");
        private readonly int HashEyeContact     = Animator.StringToHash("EyeContact");
        private readonly int HashPet1State      = Animator.StringToHash("Pet1State");
        private readonly int HashPet2State      = Animator.StringToHash("Pet2State");
        private readonly int HashPet3State      = Animator.StringToHash("Pet3State");
        private readonly int HashReboot         = Animator.StringToHash("Reboot");

        // these need to match the entry names in the animator
        private int HashStateName_Stand         = Animator.StringToHash("Base Layer.Capybara_Idle_Stand");
        /// <summary>
        /// These are full-path hashes including the "Base Layer." prefix, so they are compared
        /// against fullPathHash of layer 0, never shortNameHash.
        /// </summary>
        private int HashStateName_Sit           = Animator.StringToHash("Base Layer.Capybara_Idle_Sit");
        private int HashStateName_Lie           = Animator.StringToHash("Base Layer.Capybara_Idle_Lie");
        /// <summary>
        /// The two transition-state hashes are read only by the logging in CheckExpectedPosture.
        /// </summary>
        private int HashStateName_StandToLie    = Animator.StringToHash("Base Layer.Capybara_StandtoLie");
        private int HashStateName_SitToLie      = Animator.StringToHash("Base Layer.Capybara_SittoLie");

        public CapybaraPostureHandler(CapybaraController controller)
        {
            // The controller supplies both the Animator and the MonoBehaviour that runs every
            // nested coroutine here.
            _controller   = controller;
            EnsureAnimator();
        }

        /// <summary>
        /// The private setter logs every change, so all posture updates inside the class made
        /// through this property appear in the debug log.
        /// </summary>
        public CapybaraPosture CurrentPosture {
            get => _currentPosture;
            private set {
                _currentPosture = value;
                LogFormat( "<color=green>Capybara SetPosture {0}</color>", _currentPosture );
            }
        }
        /// <summary>
        /// ChangePosture resets this to false; nothing in this class reads it.
        /// </summary>
        public bool Interrupt { get; set; }

        private void EnsureAnimator()
        {
            // Only fetches when null, so once set the same Animator is reused.
            if( _animator == null ) {
                _animator = _controller.Animator;
            }
        }

        /// <summary>
        /// Resets any trigger still pending except Reboot, then fires Reboot. Marking the posture
        /// Lie means a later ChangePosture to Stand, Sit or Walk cannot take the "no change"
        /// shortcut and will fire the base trigger again.
        /// </summary>
        public void Reboot()
        {
            Debug.LogFormat( "<color=green>Capybara</color> <color=red>rebooting</color>" );
            DebugCheckTriggers( 0 );
            SetAnimationTrigger( HashReboot );
            CurrentPosture = CapybaraPosture.Lie; // anything but standing, sitting or walking
        }

        /// <summary>
        /// Maps the requested posture to its base posture and waits up to 10 seconds for that idle
        /// state: Stand, Walk and Hungry go to Stand; Lie and Sleep go to Lie; Sit stays Sit. The
        /// base posture is recorded even if the wait times out and reboots.
        /// </summary>
        private IEnumerator ChangeMainPosture( CapybaraPosture desiredPosture )
        {
            switch( desiredPosture )
            {
                case CapybaraPosture.Stand:
                case CapybaraPosture.Walk:
                case CapybaraPosture.Hungry:
                    // A plain trigger is used here because completion is judged by the state hash
                    // in WaitForBasePosture, not by the trigger being consumed.
                    SetAnimationTrigger( HashStand );
                    yield return _controller.StartCoroutine( WaitForBasePosture( CapybaraPosture.Stand, 10f ) );
                    CurrentPosture = CapybaraPosture.Stand;
                    break;
            
                case CapybaraPosture.Lie:
                case CapybaraPosture.Sleep:
                    SetAnimationTrigger( HashLaydown );
                    yield return _controller.StartCoroutine( WaitForBasePosture( CapybaraPosture.Lie, 10f ) );
                    CurrentPosture = CapybaraPosture.Lie;
                    break;
            
                case CapybaraPosture.Sit:
                    SetAnimationTrigger( HashSit );
                    yield return _controller.StartCoroutine( WaitForBasePosture( CapybaraPosture.Sit, 10f ) );
                    CurrentPosture = CapybaraPosture.Sit;
                    break;

                default:
                    Debug.LogErrorFormat( "Unhandled Attempt to ChangeMainPosture to go to {0} from {1}", desiredPosture, CurrentPosture );
                    break;
            }
        }

        /// <summary>
        /// Leaves a transient posture before a base posture is requested. Sleep goes to Lie with a
        /// 2 second hold, Walk goes to Stand unless Walk is requested again, Hungry goes to Stand,
        /// and anything else needs no step.
        /// </summary>
        private IEnumerator RevertToMainPosture( CapybaraPosture desiredPosture )
        {
            switch( CurrentPosture )
            {
                case CapybaraPosture.Sleep:
                    yield return _controller.StartCoroutine( SetAnimationTriggerAndWait( HashLaydown ) );
                    CurrentPosture = CapybaraPosture.Lie;
                    // Holds 2 seconds after the Laydown trigger is consumed, before
                    // ChangeMainPosture sets the next trigger.
                    yield return new WaitForSeconds( 2f );
                    break;
            
                case CapybaraPosture.Walk:
                    if( desiredPosture != CapybaraPosture.Walk )
                    {
                        yield return _controller.StartCoroutine( SetAnimationTriggerAndWait( HashStand ) );
                        CurrentPosture = CapybaraPosture.Stand;
                    }
                    break;
            
                case CapybaraPosture.Hungry:
                    yield return _controller.StartCoroutine( SetAnimationTriggerAndWait( HashStand ) );
                    CurrentPosture = CapybaraPosture.Stand;
                    break;
            
                default:
                    if( DebugAnimationTriggers ) {
                        Debug.LogFormat( "RevertToMainPosture determined no change required for {0}", CurrentPosture );
                    }
                    break;
            }
        }

        /// <summary>
        /// Example, Sleep to Walk: RevertToMainPosture fires Laydown, records Lie and waits 2
        /// seconds; ChangeMainPosture fires Stand and waits for Capybara_Idle_Stand; the switch
        /// then fires Walk and records Walk. Each phase is awaited, so the order is fixed.
        /// </summary>
        public IEnumerator ChangePosture( CapybaraPosture desiredPosture )
        {
            LogFormat( "Capybara posture changing from {0} to {1}", CurrentPosture, desiredPosture );
            Interrupt = false;
            if( desiredPosture == CurrentPosture )
            {
                LogFormat( "Change posture, no change necessary" );
                // Even when nothing changes, the caller waits one frame.
                yield return null;
            }
            else
            {
                LogFormat( "Change posture, RevertToMainPosture (Current={0})", CurrentPosture );
                yield return  _controller.StartCoroutine( RevertToMainPosture( desiredPosture ) );
                LogFormat( "Change posture, ChangeMainPosture (Desired={0}", desiredPosture );
                yield return _controller.StartCoroutine( ChangeMainPosture( desiredPosture ) );
            
                LogFormat( "Change posture, SetDesiredPosture (Desired={0})", desiredPosture );
                // Only Walk, Sleep and Hungry need a trigger on top of their base posture; Stand,
                // Sit and Lie are complete after ChangeMainPosture.
                switch( desiredPosture )
                {
                    case CapybaraPosture.Walk:
                        yield return _controller.StartCoroutine( SetAnimationTriggerAndWait( HashWalk ) );
                        CurrentPosture = CapybaraPosture.Walk;
                        break;
                
                    case CapybaraPosture.Sleep:
                        yield return _controller.StartCoroutine( SetAnimationTriggerAndWait( HashSleep ) );
                        CurrentPosture = CapybaraPosture.Sleep;
                        break;
                
                    case CapybaraPosture.Hungry:
                        yield return _controller.StartCoroutine( SetAnimationTriggerAndWait( HashHungry ) );
                        CurrentPosture = CapybaraPosture.Hungry;
                        break;
                }
            }
        }

        /// <summary>
        /// Works only from Sleep: the posture becomes Stand at once without waiting, and level 0
        /// fires Afraid while any other level, negatives included, fires Afraid2. From any other
        /// posture no trigger fires and false is returned.
        /// </summary>
        public bool SetAfraid( int level )
        {
            if( CurrentPosture == CapybaraPosture.Sleep )
            {
                CurrentPosture = CapybaraPosture.Stand;
                switch( level )
                {
                    case 0: SetAnimationTrigger( HashAfraid   ); break;
                    default: SetAnimationTrigger( HashAfraid2 ); break;
                }
                return true;
            }

            LogFormat( "Setting afraid with incorrect current posture {0}", CurrentPosture );
            return false;
        }

        /// <summary>
        /// Set before the matching trigger so the Animator sees the side when the transition
        /// starts.
        /// </summary>
        private void SetLeft( bool isLeft )
        {
            EnsureAnimator();
            _animator.SetBool( HashIsLeft, isLeft );
        }

        private void SetStillPetting( bool stillPetting )
        {
            EnsureAnimator();
            _animator.SetBool( HashStillPetting, stillPetting );
        }

        /// <summary>
        /// Only from Sit; in any other posture the coroutine ends at once. The 16 second hold is a
        /// fixed wait after the trigger is consumed.
        /// </summary>
        public IEnumerator Play()
        {
            if( CurrentPosture == CapybaraPosture.Sit ) {
                yield return _controller.StartCoroutine( SetAnimationTriggerAndWait( HashPlay ) );
                yield return new WaitForSeconds( 16.0f );
            }
        }

        /// <summary>
        /// Allowed while sitting or standing; the side is set first, then the 7.5 second hold
        /// follows trigger consumption.
        /// </summary>
        public IEnumerator RestLook( bool isLeft )
        {
            if( (CurrentPosture == CapybaraPosture.Sit) || (CurrentPosture == CapybaraPosture.Stand) ) {
                SetLeft( isLeft );
                yield return _controller.StartCoroutine( SetAnimationTriggerAndWait( HashSitIdleLook ) );
                yield return new WaitForSeconds( 7.5f );
            }
        }

        /// <summary>
        /// Sit only, unlike RestLook, which also accepts Stand.
        /// </summary>
        public IEnumerator RestGroom( bool isLeft )
        {
            if( CurrentPosture == CapybaraPosture.Sit ) {
                SetLeft( isLeft );
                yield return _controller.StartCoroutine( SetAnimationTriggerAndWait( HashSitIdleGroom ) );
                yield return new WaitForSeconds( 7.0f );
            }
        }

        /// <summary>
        /// No hold afterwards, so the caller resumes as soon as the trigger is consumed.
        /// </summary>
        public IEnumerator EyeContact()
        {
            if( CurrentPosture == CapybaraPosture.Sit ) {
                yield return _controller.StartCoroutine( SetAnimationTriggerAndWait( HashEyeContact ) );
            }
        }

        /// <summary>
        /// Fires in any posture and holds 0.3 seconds.
        /// </summary>
        public IEnumerator Twitch()
        {
            yield return _controller.StartCoroutine( SetAnimationTriggerAndWait( HashTwitch ) );
            yield return new WaitForSeconds( 0.3f );
        }
    
        /// <summary>
        /// Sit or Stand only, with a 3.3 second hold after the trigger is consumed.
        /// </summary>
        public IEnumerator Shake()
        {
            if( (CurrentPosture == CapybaraPosture.Sit) ||
                (CurrentPosture == CapybaraPosture.Stand) ) {
                yield return _controller.StartCoroutine( SetAnimationTriggerAndWait( HashShake ) );
                yield return new WaitForSeconds( 3.3f );
            }
        }

        /// <summary>
        /// CurrentPosture is left unchanged by both grazing calls; StopGrazing ends grazing with
        /// the Stand trigger.
        /// </summary>
        public IEnumerator StartGrazing()
        {
            yield return _controller.StartCoroutine( SetAnimationTriggerAndWait( HashGraze ) );
        }

        public IEnumerator StopGrazing()
        {
            yield return _controller.StartCoroutine( SetAnimationTriggerAndWait( HashStand ) );
        }

        /// <summary>
        /// Fires all three pet-state triggers at once as progress markers; as the Animator consumes
        /// them in turn, the ones still pending show how far petting went (see
        /// GetFinalPettingAnimationState). It needs Sit and not already stroking.
        /// </summary>
        public void StartStroking()
        {
            if( !_isStroking && (CurrentPosture == CapybaraPosture.Sit) ) {
                LogFormat( "Started Stroking" );
                _isStroking = true;
                SetAnimationTrigger( HashPet1State );
                SetAnimationTrigger( HashPet2State );
                SetAnimationTrigger( HashPet3State );
                SetAnimationTrigger( HashStrokeStart );
                // StillPetting stays true until StopStroking clears it.
                SetStillPetting( true );
            }
            else {
                LogFormat( "Attempt to stroke while not sitting!" );
            }
        }

        /// <summary>
        /// Clears only the StillPetting bool and the flag; posture and pet-state triggers are
        /// settled later by GetFinalPettingAnimationState.
        /// </summary>
        public void StopStroking()
        {
            if( _isStroking ) {
                LogFormat( "Stopped Stroking" );
                SetStillPetting( false );
                _isStroking = false;
            }
        }

        public IEnumerator WaitForPettingAnimationsFinished()
        {
            // One WaitForSeconds instance is reused for every poll.
            WaitForSeconds waiter = new WaitForSeconds( UpdateFrequency );

            // Polls every 0.1 seconds with no timeout, so it ends only once the Animator consumes
            // at least one pet-state trigger.
            while( IsWaitingForFinalPettingAnimation() )
            {
                yield return waiter;
            }
        }

        /// <summary>
        /// True only while all three pet-state triggers are pending; GetBool on a trigger reports
        /// whether it is still unconsumed.
        /// </summary>
        public bool IsWaitingForFinalPettingAnimation()
        {
            return GetAnimationTrigger( HashPet1State ) && 
                   GetAnimationTrigger( HashPet2State ) && 
                   GetAnimationTrigger( HashPet3State );
        }

        /// <summary>
        /// The first consumed marker decides the posture: Pet1State consumed gives Sit, otherwise
        /// Pet2State consumed gives Sit, otherwise Pet3State consumed gives Sleep. Example: Pet1
        /// and Pet2 pending, Pet3 consumed gives Sleep. If all three are pending, only a log is
        /// written and the posture is unchanged.
        /// </summary>
        public CapybaraPosture GetFinalPettingAnimationState()
        {
            if( !GetAnimationTrigger( HashPet1State ) )
            {
                CurrentPosture = CapybaraPosture.Sit;
            }
            else if( !GetAnimationTrigger( HashPet2State ) )
            {
                CurrentPosture = CapybaraPosture.Sit;
            }
            else if( !GetAnimationTrigger( HashPet3State ) )
            {
                CurrentPosture = CapybaraPosture.Sleep;
            }
            else
            {
                Debug.LogFormat( "Unable to correctly determine final capybara animation state after petting" );
            }

            // All three markers are reset so a leftover one cannot fire a transition or affect the
            // next stroke.
            ClearAnimationTrigger( HashPet1State );
            ClearAnimationTrigger( HashPet2State );
            ClearAnimationTrigger( HashPet3State );

            return CurrentPosture;
        }

        /// <summary>
        /// Squeak and Popcorn leave CurrentPosture unchanged; StopSqueak ends squeaking with the
        /// Sit trigger.
        /// </summary>
        public IEnumerator StartSqueak()
        {
            yield return _controller.StartCoroutine( SetAnimationTriggerAndWait( HashSqueak ) );
        }

        public IEnumerator StopSqueak()
        {
            yield return _controller.StartCoroutine( SetAnimationTriggerAndWait( HashSit ) );
        }

        public IEnumerator StartPopcorn()
        {
            yield return _controller.StartCoroutine( SetAnimationTriggerAndWait( HashPopcorn ) );
        }

        /// <summary>
        /// Only in Hungry and when not already offering. If a stretch is running, Interrupt is
        /// fired and the stretch flag cleared, which makes HungryStretch leave its loop and skip
        /// its own Interrupt.
        /// </summary>
        public void OfferFood()
        {
            if( !_isOfferingFood && (CurrentPosture == CapybaraPosture.Hungry) )
            {
                LogFormat( "Offering Food Started" );
                if( _isHungryStretching ) { 
                    SetAnimationTrigger( HashInterrupt );
                    _isHungryStretching = false;
                }
                _isOfferingFood = true;
                SetAnimationTrigger( HashOfferFood );
            }
        }

        /// <summary>
        /// Returns to the hungry loop with the Hungry trigger and resets Interrupt so a pending one
        /// cannot fire later.
        /// </summary>
        public void StopOfferFood()
        {
            if( CurrentPosture == CapybaraPosture.Hungry ) {
                if( _isOfferingFood ) {
                    LogFormat( "Stopped Offering Food" );
                    SetAnimationTrigger( HashHungry );
                    _isOfferingFood = false;
                    ClearAnimationTrigger( HashInterrupt );
                }
            }
            else {
                LogFormat( "Stopping Offering food while not hungry!" );
            }
        }

        /// <summary>
        /// Clears Interrupt and the offering flag without checking posture, then plays Eat, holds 3
        /// seconds, plays EatEnd and records Stand.
        /// </summary>
        public IEnumerator EatFood()
        {
            ClearAnimationTrigger( HashInterrupt );

            LogFormat( "EatFood()" );
            _isOfferingFood = false;

            yield return _controller.StartCoroutine( SetAnimationTriggerAndWait( HashEat ) );
            yield return new WaitForSeconds( 3f ); // animation takes 2.99 secs
            yield return _controller.StartCoroutine( SetAnimationTriggerAndWait( HashEatEnd ) );

            CurrentPosture = CapybaraPosture.Stand;
        }

        /// <summary>
        /// Skipped while food is offered. The stretch trigger waits at most 2 seconds, then a
        /// random 1 to 5 second countdown runs in 0.1 second steps. Example: 2.35 seconds takes 24
        /// polls before the count drops to -0.05 and the loop exits.
        /// </summary>
        public IEnumerator HungryStretch()
        {
            if( !_isOfferingFood ) {
                _isHungryStretching = true;
                yield return _controller.StartCoroutine( SetAnimationTriggerAndWait( HashHungryStretch, 2f ) );

                float stretchCountdown = Random.Range( 1f, 5f );

                // Leaves early if OfferFood cleared the stretch flag or set the offering flag.
                while( _isHungryStretching && stretchCountdown > 0f ) {
                    yield return new WaitForSeconds( UpdateFrequency ); 
                    stretchCountdown -= UpdateFrequency;
                    if( _isOfferingFood ) {
                        break;
                    }
                }

                // When food was offered, OfferFood has already fired Interrupt, so none is fired
                // here.
                if( !_isOfferingFood ) {
                    yield return _controller.StartCoroutine( SetAnimationTriggerAndWait( HashInterrupt, 1f ) );
                }

                _isHungryStretching = false;
            }
        }

        /// <summary>
        /// Only Walk is reset here.
        /// </summary>
        public void ClearAnimationTriggers()
        {
            // anything that could be a returning state, clear triggers
            // off if we transition into that state to restore it correctly
            ClearAnimationTrigger( HashWalk );
        }

        /// <summary>
        /// Calls ResetTrigger, so a pending trigger no longer starts a transition.
        /// </summary>
        private void ClearAnimationTrigger( int triggerHash )
        {
            EnsureAnimator();
            _animator.ResetTrigger( triggerHash );
        }

        /// <summary>
        /// Fires without waiting; the debug log marks it "with NO wait".
        /// </summary>
        private void SetAnimationTrigger( int triggerHash )
        {
            EnsureAnimator();
            DebugLogTrigger( triggerHash, true );
            _animator.SetTrigger( triggerHash );
        }

        /// <summary>
        /// First resets every other pending trigger except Reboot, then sets this one and yields
        /// each frame while it is pending. With maxWait 0 it waits without limit. With maxWait
        /// above 0 it adds frame times and, once past the limit, resets the trigger so it cannot
        /// fire later. Example: 2 seconds at 60 fps gives up after about 121 frames.
        /// </summary>
        private IEnumerator SetAnimationTriggerAndWait( int triggerHash, float maxWait = 0f )
        {
            EnsureAnimator();
            DebugLogTrigger( triggerHash, false );
            DebugCheckTriggers( triggerHash );
            _animator.SetTrigger( triggerHash );
            float actualWait = 0f;
            // The first check runs in the same frame as SetTrigger, before the Animator updates,
            // so at least one frame is always yielded.
            while( _animator.GetBool( triggerHash ) ) 
            {
                yield return null;
                if( maxWait > 0f )
                {
                    actualWait += Time.deltaTime;
                    if( actualWait > maxWait ) 
                    {
                        Debug.LogFormat( "Waited {0}sec for {1} trigger and failed - clearing trigger", actualWait, DebugHashToString( triggerHash ) );
                        ClearAnimationTrigger( triggerHash );
                        break; // break out of while loop
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether a trigger is still pending.
        /// </summary>
        private bool GetAnimationTrigger( int triggerHash )
        {
            EnsureAnimator();
            return _animator.GetBool( triggerHash );
        }

        /// <summary>
        /// Passes the controller as the log context, and the message is colored green in the Unity
        /// console.
        /// </summary>
        private void LogFormat( string message, params object[] args )
        {
            if( DebugAnimationTriggers ) {
                Debug.LogFormat( _controller, $"<color=green>{message}</color>", args );
            }
        }

        /// <summary>
        /// Turns a parameter hash into a readable name for log messages; an unrecognised hash
        /// returns text containing the number.
        /// </summary>
        private string DebugHashToString( int triggerHash )
        {
                 if( triggerHash == HashLaydown       ) { return "Laydown"        ; }
            else if( triggerHash == HashSit           ) { return "Sit"            ; }
            else if( triggerHash == HashSitIdleGroom  ) { return "Groom"          ; }
            else if( triggerHash == HashSitIdleLook   ) { return "Look"           ; }
            else if( triggerHash == HashSleep         ) { return "Sleep"          ; }
            else if( triggerHash == HashStand         ) { return "Stand"          ; }
            else if( triggerHash == HashWalk          ) { return "Walk"           ; }
            else if( triggerHash == HashTwitch        ) { return "Twitch"         ; }
            else if( triggerHash == HashShake         ) { return "Shake"          ; }
            else if( triggerHash == HashLaydown       ) { return "Laydown"        ; }
            else if( triggerHash == HashInterrupt     ) { return "Interrupt"      ; }
            else if( triggerHash == HashIsLeft        ) { return "IsLeft"         ; }
            else if( triggerHash == HashStrokeStart   ) { return "StrokeStart"    ; }
            else if( triggerHash == HashStrokeEnd     ) { return "StrokeEnd"      ; }
            else if( triggerHash == HashEat           ) { return "Eat"            ; }
            else if( triggerHash == HashEatEnd        ) { return "EatEnd"         ; }
            else if( triggerHash == HashStillPetting  ) { return "StillPetting"   ; }
            else if( triggerHash == HashHungry        ) { return "Hungry"         ; }
            else if( triggerHash == HashHungryStretch ) { return "HungryStretch"  ; }
            else if( triggerHash == HashOfferFood     ) { return "OfferFood"      ; }
            else if( triggerHash == HashPet1State     ) { return "PetState1"      ; }
            else if( triggerHash == HashPet2State     ) { return "PetState2"      ; }
            else if( triggerHash == HashPet3State     ) { return "PetState3"      ; }
            else if( triggerHash == HashGraze         ) { return "Graze"          ; }
            else if( triggerHash == HashAfraid        ) { return "Afraid"         ; }
            else if( triggerHash == HashAfraid2       ) { return "Afraid2"        ; }
            else if( triggerHash == HashSqueak        ) { return "Squeak"         ; }
            else if( triggerHash == HashPopcorn       ) { return "Popcorn"        ; }
            else if( triggerHash == HashEyeContact    ) { return "EyeContact"     ; }
            else if( triggerHash == HashReboot        ) { return "Reboot"         ; }
            else { return $"Unknown trigger ({triggerHash})"; }
        }

        /// <summary>
        /// immediate true writes "(with NO wait)" and false writes "(with wait)".
        /// </summary>
        private void DebugLogTrigger( int triggerHash, bool immediate )
        {
            if( DebugAnimationTriggers ) {
                Debug.LogFormat( _controller, $"<color=green>Capybara Trigger '{DebugHashToString( triggerHash )}'</color>(with{(immediate?" NO":string.Empty)} wait)" );
            }
        }

        // normally used after Reboot to ensure Capybara is upright and ready
        // to be animated or before animations that assume the base posture
        private IEnumerator WaitForBasePosture( CapybaraPosture posture, float maxWaitTime )
        {
            // Only Stand, Sit and Lie have an idle state to wait for; any other posture is logged
            // and the coroutine ends without waiting.
            bool validPosture    = true;
            int expectedHash = HashStateName_Stand;
            switch( posture ) {
                case CapybaraPosture.Stand: expectedHash = HashStateName_Stand; break;
                case CapybaraPosture.Sit  : expectedHash = HashStateName_Sit  ; break;
                case CapybaraPosture.Lie  : expectedHash = HashStateName_Lie  ; break;
                default:
                    Debug.LogFormat( $"Attempting to run {nameof( WaitForBasePosture )} without value posture" ); 
                    validPosture = false;
            break;
            }

            float timeWaited = 0f;

            if( validPosture ) 
            {
                if( DebugAnimationTriggers ) {
                    Debug.LogFormat( $"<color=green>Setting and waiting for {posture} posture</color>" );
                }

                // Uses _animator directly; ChangeMainPosture has already called
                // SetAnimationTrigger, which ran EnsureAnimator.
                AnimatorStateInfo currentState = _animator.GetCurrentAnimatorStateInfo(0);

                // The current state remains the source state until a transition completes, so this
                // ends only once the idle state is fully entered. If it is already there, it
                // returns without yielding.
                while( currentState.fullPathHash != expectedHash )
                {
                    yield return 0;

                    currentState = _animator.GetCurrentAnimatorStateInfo(0);
                    timeWaited += Time.deltaTime;

                    if( timeWaited > maxWaitTime ) {
                        Debug.LogFormat( $"<color=green>Waiting too long to get to {posture} posture - <color=red>Rebooting!</color></color>" );
                        // Reboot records Lie, but ChangeMainPosture then overwrites it with the
                        // requested base posture once this returns. Stand and Sit get their
                        // trigger fired again after the reboot; Lie gets none.
                        Reboot();
                        switch( posture ) {
                            case CapybaraPosture.Stand: SetAnimationTrigger(  HashStand ); break;
                            case CapybaraPosture.Sit  : SetAnimationTrigger(  HashSit   ); break;
                        }
                        break; // break out of while(...) loop
                    }
                }
            }
        }

        /// <summary>
        /// Logs the stored hashes, then compares the expected idle state with the next state, the
        /// destination of a transition in progress, rather than the current state.
        /// </summary>
        private bool CheckExpectedPosture( CapybaraPosture expectedPosture )
        {
            Debug.LogFormat( $"{nameof( HashStateName_Stand )}={HashStateName_Stand}" );
            Debug.LogFormat( $"{nameof( HashStateName_Sit   )}={HashStateName_Sit}" );
            Debug.LogFormat( $"{nameof( HashStateName_Lie   )}={HashStateName_Lie}" );
            Debug.LogFormat( $"{nameof( HashStateName_StandToLie )}={HashStateName_StandToLie}" );
            Debug.LogFormat( $"{nameof( HashStateName_SitToLie   )}={HashStateName_SitToLie}" );

            AnimatorTransitionInfo animatorInfo = _animator.GetAnimatorTransitionInfo( 0 );
            AnimatorStateInfo      currentState = _animator.GetCurrentAnimatorStateInfo( 0 );
            AnimatorStateInfo      nextState    = _animator.GetNextAnimatorStateInfo( 0 );
            int expectedHashState = HashStateName_Stand;
            switch( expectedPosture ) {
                case CapybaraPosture.Stand: Debug.LogFormat( $"AnimatorStateCheck = {nextState.IsName( "Capybara_Idle_Stand" )}" ); expectedHashState = HashStateName_Stand; break;
                case CapybaraPosture.Sit  : Debug.LogFormat( $"AnimatorStateCheck = {nextState.IsName( "Capybara_Idle_Sit"   )}" ); expectedHashState = HashStateName_Sit  ; break;
                case CapybaraPosture.Lie  : Debug.LogFormat( $"AnimatorStateCheck = {nextState.IsName( "Capybara_Idle_Lie"   )}" ); expectedHashState = HashStateName_Lie  ; break;
            }

            Debug.LogFormat( $"AnimatorState({expectedPosture}) c={currentState.fullPathHash}/{currentState.shortNameHash}, n={nextState.fullPathHash}/{nextState.shortNameHash}, Expected={expectedHashState}" );

            return expectedHashState == nextState.fullPathHash;
        }

        private void DebugCheckTriggers( int excludeHash )
        {
            // Walks every Animator parameter and resets any trigger still pending, which keeps
            // stale triggers from firing unexpected transitions.
            for( int i = 0; i < _animator.parameterCount; ++i ) {
                AnimatorControllerParameter parameter = _animator.GetParameter( i );
                // Reboot is never reset here, so a pending reboot survives the next trigger call.
                if( (parameter.nameHash != excludeHash ) && 
                    (parameter.nameHash != HashReboot  ) && 
                    (parameter.type == AnimatorControllerParameterType.Trigger) && 
                     _animator.GetBool( parameter.nameHash ) ) 
                {
                    Debug.LogFormat( $"<color=green>Capybara Trigger:{parameter.name} is STILL SET - Clearing now</color> while checking {DebugHashToString( excludeHash )}" );
                    _animator.ResetTrigger( parameter.nameHash );
                }
            }

            if( DebugAnimationTriggers ) {
                     if( _animator.GetBool( HashLaydown       ) ) { Debug.Log( "Capybara Trigger (Laydown) is still set!"  ); }
                else if( _animator.GetBool( HashSit           ) ) { Debug.Log( "Capybara Trigger (Sit) is still set!"      ); }
                else if( _animator.GetBool( HashSitIdleGroom  ) ) { Debug.Log( "Capybara Trigger (Groom) is still set!"    ); }
                else if( _animator.GetBool( HashSitIdleLook   ) ) { Debug.Log( "Capybara Trigger (Look) is still set!"     ); }
                else if( _animator.GetBool( HashSleep         ) ) { Debug.Log( "Capybara Trigger (Sleep) is still set!"    ); }
                else if( _animator.GetBool( HashStand         ) ) { Debug.Log( "Capybara Trigger (Stand) is still set!"    ); }
                else if( _animator.GetBool( HashWalk          ) ) { Debug.Log( "Capybara Trigger (Walk) is still set!"     ); }
                else if( _animator.GetBool( HashTwitch        ) ) { Debug.Log( "Capybara Trigger (Twitch) is still set!"   ); }
            }
        }
    }
}
