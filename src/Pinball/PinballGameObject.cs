using UnityEngine;
using System.Collections.Generic;

namespace Pinball
{
    /// <summary>
    /// Base piece of the table. It keeps the up/down state, arm and trip flags and a trip count,
    /// and passes every change to the PinballComponents on the same GameObject and, for arm and
    /// disarm, to PinballGameObject children.
    /// </summary>
    public class PinballGameObject : PinballBase
    {
        // different states for the position of the objects while they are in the machine
        public enum PinballState
        {
            NONE,
            DOWN,
            UP
        }

        // constants for timers
        private const float k_minTransitionTime = 0.05f;    // minimum time for transition between states

        // global collision filter
        protected const string k_collisionFilterTag = "Duck";
        
        // times for delays between up and down states (all objects)
        public float m_delayBeforeUpToDown = 0.0f;    // time (in seconds) up before making down
        public float m_delayBeforeDownToUp = 0.0f;    // time (in seconds) down before making up

        // times to use to control animations (some objects may not use these)
        public float m_timeFromUpToDown = 0.0f;       // time (in seconds) to use for transitioning from Up to down
        public float m_timeFromDownToUp = 0.0f;       // time (in seconds) to use for transitioning from down to up

        // behaviors for down
        public enum DownAction
        {
            NONE,       // do nothing when down
            GO_UP,      // go up if down
            SLEEP       // game object should be asleep with zero cost in CPU
        }
        /// <summary>
        /// Checked in Update only while no state change is pending. GO_UP sends the piece straight
        /// back up, and SLEEP deactivates the GameObject, which stops its Update until something
        /// re-enables it.
        /// </summary>
        public DownAction m_downAction = DownAction.NONE;

        // an item can be hidden independent of up and down states.
        public bool m_isHidden = false;

        public PinballState m_state = PinballState.NONE;
        public bool m_defaultPositionIsUp = true;
        private bool m_isArmed = true;
        private bool m_isTripped = false;
        /// <summary>
        /// Counts every trip since the last OnReset. It is never cleared on re-arm, so Controller
        /// and ScoreBoard can tell the first trip from later ones.
        /// </summary>
        private int m_tripCounter = 0;

        public Vector3 m_upPosition = new Vector3();

        #region ========================= INITIALIZATION ==============================

        PinballComponent[] m_childComponents;
        private List<PinballGameObject> m_childPBGOs;

        public void Awake()
        {
        }

        /// <summary>
        /// Holds the local position, scale and rotation taken on the first OnResetPosition call, so
        /// that later calls put them back.
        /// </summary>
        class TransformCache
        {
            Vector3 m_localPosition;
            Vector3 m_localScale;
            Quaternion m_localRotation;

            public TransformCache(Transform trans)
            {
                m_localPosition = trans.localPosition;
                m_localScale = trans.localScale;
                m_localRotation = trans.localRotation;
            }

            public void Restore(Transform trans)
            {
                trans.localPosition = m_localPosition;
                trans.localScale = m_localScale;
                trans.localRotation = m_localRotation;
            }
        }
        TransformCache m_TransformCache;

        /// <summary>
        /// Puts the piece back to its starting state. Components reset first, then the fields, then
        /// the two SetUp calls.
        /// </summary>
        public override void OnReset()
        {
            foreach (PinballComponent component in ChildComponents)
            {
                component.OnReset();
            }
            m_state = PinballState.DOWN;
            m_isArmed = true;
            m_isTripped = false;
            m_tripCounter = 0;
            StateChangeTimer = 0.0f;
            DuckRef = null;

            // this key first to invert the state of the game object so it works when we set the real states below.
            SetUp(!m_defaultPositionIsUp);
            // The first SetUp moves m_state to the opposite of the default, so this second call
            // always sees a change. It then runs OnArm when the default is up and pushes the state
            // to every component. With m_state already DOWN after the line above, a down default
            // would otherwise skip that push.
            SetUp(m_defaultPositionIsUp);
        }

        /// <summary>
        /// A sleeping down piece is switched off here rather than waiting for Update, which would
        /// not run once the object is inactive.
        /// </summary>
        public void OnActivate()
        {
            if (IsDown && (m_downAction == DownAction.SLEEP))
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }

        public Vector3 UpPosition { get { return m_upPosition; } set { m_upPosition = value; } }
        public Vector3 DownPosition { get; set; }
        public bool IsChildOfTier { get; set; }

        #endregion

        #region ========================= CHANGE OF STATE ==============================

        // time remaining before changing state to correct state (down to up or up to down)
        public float StateChangeTimer { get; private set; }

        /// <summary>
        /// Pieces outside a tier log an error every frame and do nothing else.
        /// </summary>
        void Update()
        {
            if (!IsChildOfTier)
            {
                Debug.LogError(string.Format("{0} is not within a tier.  All PBGOs need to be under a heading like \"staged\" or \"static\" ", name));
                return;
            }

            if (StateIsChanging())
            {
                // delay for the abount of the timer.  then transition state
                StateChangeTimer -= Time.deltaTime;
                if (StateChangeTimer <= 0.0f)
                {
                    // The flip happens only when the countdown ends. GoUp and GoDown only start
                    // the timer, and IsUp and IsDown keep their old values until then.
                    SetUp(!IsUp);
                    StateChangeTimer = 0.0f;
                }
            }
            else
            {
                if (IsDown)
                {
                    switch (m_downAction)
                    {
                        case DownAction.GO_UP:
                            GoUp();
                            break;
                        case DownAction.SLEEP:
                            gameObject.SetActive(false);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when m_state actually changed. The base result is overwritten. Going
        /// up always re-arms and clears the trip, and it activates the object. Going down does not
        /// deactivate it here.
        /// </summary>
        public override bool SetUp(bool isUp)
        {
            bool changed = base.SetUp(isUp);

            PinballState desiredState = isUp ? PinballState.UP : PinballState.DOWN;
            changed = m_state != desiredState;
            if (changed)
            {
                m_state = desiredState;

                if (isUp)
                {
                    OnArm();
                    gameObject.SetActive(true);
                }

                foreach (PinballComponent component in ChildComponents)
                {
                    component.SetUp(isUp);
                }
            }
            return changed;
        }

        /// <summary>
        /// Only starts from a settled down state. The wait is the delay plus the transition time,
        /// at least 0.05 s, so StateIsChanging is true straight away. For example, delay 1 and
        /// transition 0 give 1.05 s. The trip flag is cleared now, not when the flip lands.
        /// </summary>
        public override bool GoUp()
        {
            bool didGo = false;
            if (IsDown && ! StateIsChanging())
            {
                StateChangeTimer = m_delayBeforeDownToUp + GetTimeFromDownToUp();
                OnClearTrip();
                
                foreach (PinballComponent component in ChildComponents)
                {
                    component.GoUp();
                }
                gameObject.SetActive(true);
                didGo = true;
            }
            return didGo;
        }

        public override bool GoDown()
        {
            return GoDown(false);
        }

        /// <summary>
        /// Only starts from a settled up state. The piece trips at the start of the drop only if it
        /// is still armed, so OnDisarm before GoDown gives a drop without a trip. Children are told
        /// only when tellChildren is true, and those children drop without telling their own
        /// children.
        /// </summary>
        public bool GoDown(bool tellChildren)
        {
            bool didGo = false;
            if (IsUp && !StateIsChanging())
            {
                StateChangeTimer = m_delayBeforeUpToDown + GetTimeFromUpToDown();

                foreach (PinballComponent component in ChildComponents)
                {
                    component.GoDown();
                }
                if (IsArmed())
                {
                    OnTrip();
                }

                if (tellChildren)
                {
                    foreach (PinballGameObject child in ChildPBGOs)
                    {
                        child.GoDown();
                    }
                }
                didGo = true;
            }

            return didGo;
        }
        
        #endregion

        #region ========================= PROPERTIES ==============================

        // accessors for state
        public override bool IsUp
        {
            get { return m_state == PinballState.UP; }
        }

        public override bool IsDown
        {
            get { return m_state == PinballState.DOWN; }
        }

        // armed means it can cause the machine to go down state if it has been in up position
        public override bool IsArmed()
        {
            return m_isArmed;
        }

        public override bool IsTripped()
        {
            return m_isTripped;
        }

        /// <summary>
        /// A zero timer means no change is pending. Update sets it back to exactly zero after a
        /// flip.
        /// </summary>
        public bool StateIsChanging()
        {
            return (StateChangeTimer != 0.0f);
        }
        #endregion
        
        #region ========================= TRANSITION/SCREENSAVER RELATED ==============================
        
        // resets the game object back to its original position, rotation, and scale.  This is typically
        // used for returning to main menu screen
        public override void OnResetPosition()
        {
            if (m_TransformCache == null)
            {
                m_TransformCache = new TransformCache(transform);
            }
            else
            {
                m_TransformCache.Restore(transform);
            }
        }
        #endregion

        #region ========================= FSM FUNCTIONS ==============================

        public override void OnClearTrip()
        {
            m_isTripped = false;
        }

        // when an object becomes armed, all its children should become armed as well
        public override void OnArm()
        {
            m_isArmed = true;
            OnClearTrip();
            foreach (PinballComponent component in ChildComponents)
            {
                component.OnArm();
            }
            foreach (PinballGameObject kid in ChildPBGOs)
            {
                kid.OnArm();
            }
        }

        // when an object becomes disarmed, all its children should become disarmed as well
        // this allows you not to trip other things
        public override void OnDisarm()
        {
            m_isArmed = false;
            foreach (PinballComponent component in ChildComponents)
            {
                component.OnDisarm();
            }
            foreach (PinballGameObject kid in ChildPBGOs)
            {
                kid.OnDisarm();
            }
        }

        // when an object trips, all its children should trip as well
        public override void OnTrip()
        {
            m_isTripped = true;
            m_tripCounter++;
            foreach (PinballComponent component in ChildComponents)
            {
                component.OnTrip();
            }
        }

		public override void OnHidden()
		{
			foreach (PinballComponent component in ChildComponents)
			{
				component.OnHidden();
			}
		}
		
		public override void OnShown()
		{
			foreach (PinballComponent component in ChildComponents)
			{
				component.OnShown();
			}
		}
		
        #endregion

        #region ========================= TIMER RELATED ==============================

        /// <summary>
        /// The floor of 0.05 s keeps the timer above zero, because a zero timer would read as "not
        /// changing".
        /// </summary>
        public float GetTimeFromDownToUp()
        {
            return Mathf.Max(m_timeFromDownToUp, k_minTransitionTime);
        }

        public float GetTimeFromUpToDown()
        {
            return Mathf.Max(m_timeFromUpToDown, k_minTransitionTime);
        }
        #endregion
        
        #region ========================= TRIP RELATED ==============================

        public override int GetTripCounter()
        {
            return m_tripCounter;
        }
        #endregion

        #region ========================= GOLD BALL RELATED ==============================

        // this is used to hold onto the gold ball in the machine as a marker until it trips its
        // next thing.  The ball is hopefully at this game object as a marker.
        public Duck DuckRef { get; set; }
        #endregion

        #region ========================= DOWN ACTION ==============================

        public void SetDownAction(DownAction downAction)
        {
            // A pending GO_UP countdown is cancelled when the action changes, so the piece does
            // not flip up after it has been set to SLEEP.
            if(m_downAction != downAction) 
            {
                //if it is as GO_UP with a timer, we need to make sure the timer does not go off late and mess us up after 
                //we changed the state to SLEEP...
                if(m_downAction == DownAction.GO_UP && IsDown && StateIsChanging())
                {
                   StateChangeTimer = 0; 
                }
                
                m_downAction = downAction;
            } 
            
        }
        #endregion

        #region ========================= SCENE MANAGEMENT ==============================

        public virtual void OnDrawGizmos()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawIcon(transform.position, name, true);
        }
        #endregion

        #region ========================= HIDE and SHOW ==============================

        /// <summary>
        /// Fetched once and then cached. Components added later are not seen.
        /// </summary>
        private PinballComponent[] ChildComponents
        {
            get
            {
                if (m_childComponents == null)
                {
                    m_childComponents = GetComponents<PinballComponent>();
                }
                return m_childComponents;
            }
        }

        /// <summary>
        /// Only direct children are included, and the list is built on first use. Children added or
        /// removed afterwards are not picked up.
        /// </summary>
        public List<PinballGameObject> ChildPBGOs
        {
            get
            {
                if (m_childPBGOs == null)
                {
                    m_childPBGOs = new List<PinballGameObject>();
                    foreach (Transform child in transform)
                    {
                        PinballGameObject kid = child.gameObject.GetComponent<PinballGameObject>();
                        if (kid)
                            m_childPBGOs.Add(kid);
                    }
                }
                return m_childPBGOs;
            }
        }
        
        /// <summary>
        /// Setting this always stops any transition timer. Hiding moves the piece to DownPosition
        /// and deactivates it. Showing moves it to UpPosition but does not reactivate it.
        /// </summary>
        public bool IsHidden
        {
            get
            {
                return m_isHidden;
            }
            set
            {
                m_isHidden = value;
                StopTransition();

                if (m_isHidden)
                {
                    // object is hidden.  Can't do anything.  So go back to normal position and sleep.
                    transform.localPosition = DownPosition;
                    gameObject.SetActive(false);
                    OnHidden();
                }
                else
                {
                    // back from negative x by resetting position
                    transform.localPosition = UpPosition;
                    OnShown();
                }
            }
        }

        public void StopTransition()
        {
            TransitionTimer = 0.0f;
        }

        // these flags are used for those game objects that need to transition in and out of the state they are currently in.  By this, I mean
        // the up/down states.
        public float TransitionTimer
        {
            get;
            set;
        }

        public bool IsTransitioning
        {
            get
            {
                return (TransitionTimer != 0.0f);
            }
        }

        public override bool IsHiding
        {
            get
            {
                // True only while a visible piece is transitioning and sits below its up height.
                return !IsHidden && IsTransitioning && transform.localPosition.y < UpPosition.y;
            }
        }

        #endregion

        #region ========================= SOUND HANDLING ==============================
        
        AttachedAudioSource m_attachedAudioSource;

        public AttachedAudioSource MyAttachedAudioSource
        {
            get
            {
                // The source is attached on first use once the AudioManager exists. Until then the
                // property returns null.
                if ((m_attachedAudioSource == null) && (MonoSingleton<AudioManager>.Instance != null))
                {
                    m_attachedAudioSource = MonoSingleton<AudioManager>.Instance.AttachAudioSourceOfKind(AudioManager.AudioSourceKind.PBGO, gameObject);
                }
                return m_attachedAudioSource;
            }
        }
        #endregion
    }
}
