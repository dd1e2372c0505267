using UnityEngine;
using Utility;
using Pinball;
using System.Collections.Generic;

/// <summary>
/// Drives the ramp through hiding, waiting, moving, pitching, launching and catching states, all
/// stepped from FixedUpdate, so every timer advances by Time.fixedDeltaTime.
/// </summary>
public class Launcher : DuckKeeperBase
{
    private const string START_POINT_NAME = "Start_Point";

    // Public attributes
    public Pinball.CatchFrustrum m_catchFrustrum;

    // State machine
    private SimpleStateMachine m_stateMachine;

    // The relevant duck data
    private Duck m_duck;
    /// <summary>
    /// Holds the launched duck after it leaves the ramp until GiveADuck hands it on;
    /// DuckIsAvailable reports true only while this is set.
    /// </summary>
    private Duck m_oldDuck;    // Use when paired ducks are served/caught in close duck succession

    private bool m_buttonIsPressed;
    /// <summary>
    /// True while the button is held, so a held button sets m_buttonIsPressed only once per press.
    /// </summary>
    private bool m_buttonIsDown;    // for button raising detection

    // timers
    private float m_launcherHideTimer;  // start fully hidden
    /// <summary>
    /// Both hide timers run from 0 (shown) to m_hideTime (hidden), and the hidden checks compare
    /// them against m_hideTime exactly, which works because UpdateHidingAnimation clamps them to
    /// that value.
    /// </summary>
    private float m_catcherHideTimer;   // start fully shown, because initially 'catcher' is actually from the 'brace'

	/// <summary>
	/// Position along the track in seconds of travel; UpdateTranslation eases m_moveTimer /
	/// m_moveTime between the start and end markers.
	/// </summary>
	private float m_moveTimer;
    private float m_moveRateTarget;

    private float m_pitchTimer;

    // transform
    private float m_yaw;
    private float m_pitch;

    private float m_launcherRate;

    private TargetDest m_StartMarker;
    private TargetDest m_EndMarker;

    /// <summary>
    /// With m_moveRange 9 and m_moveTime 11, ChangeMovingDirection sets a target rate of about 0.82
    /// either way.
    /// </summary>
    private float m_moveTime = 11.0f;                     // Time taken to travel from left to right
    private float m_moveRange = 9.0f;                     // The amount of horiztontal space the launching will take place in.
    private float m_moveScale = 1f;
    public float m_moveRotation = 40;                   // Amount of rotation over the whole range.

    private float m_changeDirectionAccelleration = 3.0f;
    private float m_launcherSpeedupTime = 0.5f;        
    private float m_maxLauncherRate = 2.0f;            
    
    private float m_pitchTime = 0.5f;                   // Take a half second to lift and pitch the ramp.
    private float m_minPitch = 2.0f;                    // This is the pitch which it sits at while waiting.
    private float m_maxPitch = 15f;

    private float m_pitchUpSpeedFactor = 1.6f;
    private float m_pitchDownSpeedFactor = -1.0f;

    private float m_MinLaunchForce = .2f;                // The lowest you can fire the duck.
    private float m_MaxLaunchForce = .8f;

    private float m_duckDelayTime = 1f;                  // After shooting the duck, if hit the catcher, the catcher will suck in the duck once this time has elapsed.

    public float k_minLauncherSpeed = 0.05f; // When loading, this is how fast the launcher must move until the game starts.

    private float m_hideTime = 0.75f;

    public float k_launcherFudge = 1.75f; // This is a correction to the previous scale settings.

    private Vector3 m_hideOffsetSize = new Vector3(0, -2.0f, 0);
    private Vector3 m_launcherHideOffset = new Vector3(0, 0, 0);
    private Vector3 m_catcherHideOffset = new Vector3(0, 0, 0);

    public WaveMaker RollWaveMaker { get; private set; }
    public WaveMaker PitchWaveMaker { get; private set; }

    /// <summary>
    /// Random wobble added to roll or pitch: a new magnitude is drawn at the start of each cycle of
    /// two periods, and the output is centred on zero, so a factor of 4 swings between -2 and +2.
    /// </summary>
    public class WaveMaker
    {
        private float m_period;
        private float m_minMagnitude;
        private float m_maxMagnitude;

        private float m_magnitude;
        private float m_magnitudeFactor;

        private float m_timer;

        public WaveMaker(float period, float minMagnitude, float maxMagnitude)
        {
            m_period = period;
            m_minMagnitude = minMagnitude;
            m_maxMagnitude = maxMagnitude;

            Reset();
        }

        public void Reset()
        {
            m_timer = 0;
        }

        public float GetWaveSize()
        {
            return m_magnitude;
        }

        /// <summary>
        /// Advances by Time.fixedDeltaTime and ignores timeStep, so it has to be called once per
        /// fixed step to keep its period.
        /// </summary>
        public void Update(float timeStep)
        {
            // Only a timer reset to exactly zero (by Reset or by a finished cycle) draws a new
            // magnitude, so the amplitude stays fixed within a cycle.
            if (m_timer == 0)
            {
                m_magnitudeFactor = Random.Range(m_minMagnitude, m_maxMagnitude);
            }

            m_timer += Time.fixedDeltaTime;

            if (m_timer > m_period * 2)
            {
                m_timer = 0;
            }

            m_magnitude = GameHelpers.PingPongWithEase(m_timer, m_period) * m_magnitudeFactor - m_magnitudeFactor / 2.0f;
        }
    };

    // Struct just for the fact of easier grouping and bulk in the update.
    private struct TargetDest
    {
        public Vector3 position;
        public Quaternion rotation;
    }

    protected override void Awake()
    {
        base.Awake();
        // Collisions on the child colliders are routed to OnCollisionEnter, which is how ducks
        // hitting the launcher while it hides get caught.
        int childColliders = ChildCollider.AttachChildEnterDelegate(transform, OnCollisionEnter);
        if (childColliders == 0)
            DebugExt.Error("Launcher failed to attach to child collider");

        m_stateMachine = new SimpleStateMachine(null); // init to nothing
        ClearButtons();

        RollWaveMaker = new WaveMaker(1.7f, 3.0f, 5.0f);
        PitchWaveMaker = new WaveMaker(1.2f, 3.0f, 5.0f);

        // Setting both hide timers to full after entering UpdateHiding lets the first update find
        // both parts hidden, so the launcher goes straight to waiting.
        Hide();
        HideTheLauncherAndCatcher();
    }

    protected override void Start()
    {
        base.Start();
        m_duck = null;
        m_oldDuck = null;

        StopPitching();

        // Find how pitches will settle.
        m_StartMarker.position = new Vector3(-m_moveRange / 2.0f, 0.0f, 0.0f) + this.transform.position;
        // The markers sit half the range either side of the placed position, so the launcher
        // slides 4.5 units each way from where it is placed.
        m_EndMarker.position = new Vector3(m_moveRange / 2.0f, 0.0f, 0.0f) + this.transform.position;

        SetMovingTarget(1.0f);
        m_launcherRate = 0f;
    }

    void UpdateHiding(float stateTimer)
    {
        if (LauncherIsHidden && CatcherIsHidden)
        {
            // The first duck check here finds both parts hidden, so the state switches to waiting
            // while the rest of this update still runs.
            GiveADuckToBrace(); // Need to do this here after hidden because its a visible object and would be weird to see it appear before the launcher finished hiding

            // Move to the middle of the screen while its loading
            m_moveTimer = m_moveTime / 2.0f;
            SetLauncherState(UpdateWaiting);
        }

        bool wantShowLauncher = false;  // animation going down
        bool wantShowCatcher = false;   // animation going up

        UpdateHidingAnimation(wantShowLauncher, wantShowCatcher);
        UpdateTranslation(false);
    }

    void UpdateWaiting(float stateTimer)
    {
        if (GameControllerInstance.OkToTakeADuck())
        {
            TakeADuckFromBrace(); // Take the new duck
            StartMoving();
        }

        bool wantShowLauncher = false;  // animation going down
        bool wantShowCatcher = false;   // animation going up

        UpdateHidingAnimation(wantShowLauncher, wantShowCatcher);
        UpdateTranslation(false);
    }

    void UpdateMoving(float stateTimer)
    {
        // The button is ignored until the show animation has fully finished, and a press made
        // earlier stays latched until then.
        if (LauncherIsShown)            // Not moving if hiden
        {
            if (m_buttonIsPressed)
            {
                m_buttonIsPressed = false;

                StartPitching();
                PlaySound(SoundDictionary.ClipType.LAUNCHER_TILTS_UP);
                SetLauncherState(UpdatePitching);
            }

            Move();
        }

        // A duck entering the catch frustrum switches to catching from any state except launching.
        CheckIfDucksInRange(true);
        bool wantShowLauncher = true;               // animation going down
        bool wantShowCatcher = false;               // animation going up

        UpdateHidingAnimation(wantShowLauncher, wantShowCatcher);
        UpdateTranslation(true);
    }

    void UpdateMovingWithoutDuck(float stateTimer)
    {
        if (!IsPitching)
        {
            if (GameControllerInstance.OkToTakeADuck())
            {
                TakeADuckFromBrace(); // Take the new duck
                StartMoving();
            }

            Move();
        }

        CheckIfDucksInRange(true);
        bool wantShowLauncher = true;               // animation going down
        bool wantShowCatcher = false;               // animation going up

        UpdateHidingAnimation(wantShowLauncher, wantShowCatcher);
        UpdateTranslation(true);
    }

    void UpdatePitching(float stateTimer)
    {
        if (!IsPitching)
        {
            SetLauncherState(UpdateMoving);
        }
        else if (GetPitchPortion() == 1) // fullpitch, brief pause
        {
			// Runs before LowerRamp changes the pitch timer, so the launch begins at full pitch.
			m_duck.OnStartLaunching();
            StopSound();
            PlaySound(SoundDictionary.ClipType.LAUNCHER_LAUNCHES);

            LowerRamp();
            SetLauncherState(UpdateLaunching);
        }

        CheckIfDucksInRange(true);
        bool wantShowLauncher = true;               // animation going down
        bool wantShowCatcher = false;               // animation going up

        Pitch(m_pitchUpSpeedFactor);
        UpdateHidingAnimation(wantShowLauncher, wantShowCatcher);
        UpdateTranslation(false);
    }

    void UpdateLaunching(float stateTimer)
    {
        // The duck leaving the launcher's hierarchy is the sign it has left the ramp; until then
        // it keeps getting thrust.
        if (m_duck.transform.parent == null) // Launcher not in contact
        {
            // m_duck is cleared so a duck caught in the meantime is not confused with this one,
            // which stays in m_oldDuck until the playfield collects it.
            m_oldDuck = m_duck;          // Hang onto this reference so we don't spoil startcollect by grabbing the new duck
            m_duck = null;

            SetLauncherState(UpdatingPitchingWithoutDuck);

            GameControllerInstance.StartTierTimer(); // start the timer now
        }
        else
        {
            // Thrust grows with pitch: at half pitch it is Lerp(0.2, 0.8, 0.5) = 0.5.
            m_duck.ApplyThrust(Mathf.Lerp(m_MinLaunchForce, m_MaxLaunchForce, GetPitchPortion()));
        }

        bool wantShowLauncher = true;               // animation going down
        bool wantShowCatcher = false;               // animation going up

        UpdateHidingAnimation(wantShowLauncher, wantShowCatcher);
        UpdateTranslation(false);
    }

    void UpdatingPitchingWithoutDuck(float stateTimer)
    {
        if (!IsPitching)
        {
            SetLauncherState(UpdateMovingWithoutDuck);
        }

        CheckIfDucksInRange(true);
        bool wantShowLauncher = true;               // animation going down
        bool wantShowCatcher = false;               // animation going up

        Pitch(m_pitchDownSpeedFactor);
        UpdateHidingAnimation(wantShowLauncher, wantShowCatcher);
        UpdateTranslation(false);
    }

    void UpdateCatching(float stateTimer)
    {
        // The dive effect plays only on the first update of catching, and only if the launcher was
        // fully shown.
        if (stateTimer == 0 && LauncherIsShown) // i.e. if we are not transitioning into catching straight out of launching
            VfxPlayer.Instance.Play("launcher_dive", this.transform.position, Quaternion.identity, null, true);

        if (LauncherIsHidden)
        {
            GiveADuckToBrace();
            if (IsPitching)
                StopPitching();
        }

        // Waits m_duckDelayTime seconds after catching begins, and for the frustrum to be clear,
        // before loading the next duck.
        if (stateTimer >= m_duckDelayTime && !CheckIfDucksInRange(false) && GameControllerInstance.OkToTakeADuck())
        { // After the duck has been launched, or the launcher is hitting while waiting
            TakeADuckFromBrace(); // Take the new duck
            StartMoving();
        }

        Move();

        bool wantShowLauncher = false;  // animation going down
        bool wantShowCatcher = true;    // animation going up

        UpdateHidingAnimation(wantShowLauncher, wantShowCatcher);
        UpdateTranslation(true);
    }

    // Called just before every physics simulation step
    void FixedUpdate()
    {
        m_stateMachine.Update(Time.fixedDeltaTime);
    }

    public void SetMovementScale(float scale)
    {
        m_moveScale = scale;
    }

    #region StateControls
    // Buttons
    private void ClearButtons()
    {
        m_buttonIsDown = false;
        m_buttonIsPressed = false;
    }

    public void Shoot(bool buttonIsDown)
    {
        if (buttonIsDown)
        {
            // Latches the press on the first down frame only; holding the button does not launch
            // again.
            if (!m_buttonIsDown) // first frame we go to the button
            {
                m_buttonIsPressed = true;
                m_buttonIsDown = true;
            }
        }
        else if (m_buttonIsDown) // first frame we release the button
        {
            m_buttonIsDown = false;
            m_buttonIsPressed = false;
        }
    }

    // Directions
    public void GoLeft()
    {
        if (!IsPitching)
        {
            // Scales by Time.deltaTime, not the fixed step, so it is meant to be called from
            // per-frame input.
            ChangeMovingTarget(-m_changeDirectionAccelleration * Time.deltaTime);
            ChangeMovingDirection(-1.0f);
        }
    }

    public void GoRight()
    {
        if (!IsPitching)
        {
            ChangeMovingTarget(m_changeDirectionAccelleration * Time.deltaTime);
            ChangeMovingDirection(1.0f);
        }
    }

    public void GoLeftRight(float unitDirection)
    {

    }

    private void ChangeMovingTarget(float delta)
    {
        m_launcherRate = Mathf.Clamp(m_launcherRate + delta, -m_maxLauncherRate, m_maxLauncherRate);
    }

    private void ChangeMovingDirection(float direction)
    {
        m_moveRateTarget = direction * (m_moveRange / m_moveTime);
    }

    private void SetMovingTarget(float speed)
    {
        m_moveRateTarget = speed;
    }

    private void StartMoving()
    {
        SetLauncherState(UpdateMoving);
        ClearButtons();
    }

    // Catcher
    public void ShowTheCatcher()
    {
        // A catch request during launching is ignored so the duck in flight keeps getting thrust.
        if (GetLauncherState() != UpdateLaunching)
        {
            SetLauncherState(UpdateCatching);
        }
    }

    // Hide
    public void Hide()
    {
        if (!IsHiding)
        {
            SetLauncherState(UpdateHiding); // If not already hiding, then do it
        }
    }

    public bool IsHiding
    {
        get
        {
            // Waiting counts as hiding, so Hide does not restart the animation and collisions can
            // still take a duck.
            return (GetLauncherState() == UpdateHiding || GetLauncherState() == UpdateWaiting);
        }
    }

    void HideTheLauncherAndCatcher()
    {
        m_launcherHideTimer = m_hideTime;
        m_launcherHideOffset = m_hideOffsetSize;

        m_catcherHideTimer = m_hideTime;
        m_catcherHideOffset = m_hideOffsetSize;
    }

    void UpdateHidingAnimation(bool showLauncher, bool showCatcher)
    {
        // update launcher animation
        if (!showLauncher) // Hide behind screen
        {
            m_launcherHideTimer = Mathf.Min(m_launcherHideTimer + Time.fixedDeltaTime, m_hideTime);
        }
        else
        {
            m_launcherHideTimer = Mathf.Max(m_launcherHideTimer - Time.fixedDeltaTime, 0f);
        }
        // The offset eases from zero when shown to m_hideOffsetSize, two units down, when hidden.
        m_launcherHideOffset = Vector3.Lerp(Vector3.zero, m_hideOffsetSize, GameHelpers.EaseInOut(m_launcherHideTimer / m_hideTime));

        // update catcher animation
        if (!showCatcher) // Hide behind screen
        {
            m_catcherHideTimer = Mathf.Min(m_catcherHideTimer + Time.fixedDeltaTime, m_hideTime);
        }
        else
        {
            m_catcherHideTimer = Mathf.Max(m_catcherHideTimer - Time.fixedDeltaTime, 0f);
        }

        m_catcherHideOffset = Vector3.Lerp(Vector3.zero, m_hideOffsetSize, GameHelpers.EaseInOut(m_catcherHideTimer / m_hideTime));
    }

    private bool LauncherIsHidden
    {
        get
        {
            return m_launcherHideTimer == m_hideTime;
        }
    }

    private bool LauncherIsShown
    {
        get
        {
            return m_launcherHideTimer == 0;
        }
    }

    private bool CatcherIsHidden
    {
        get
        {
            return m_catcherHideTimer == m_hideTime;
        }
    }

    public void SetCatcherPosition(Transform catcherTransform)
    {
        Vector3 offset = transform.position;
        // The catcher follows the launcher but drops the launcher's hide offset and applies its
        // own, so the two parts rise and fall independently.
        offset -= m_launcherHideOffset;
        offset += m_catcherHideOffset;

        catcherTransform.position = offset;
    }

    #endregion StateControls

    #region UpdateFunctions

	void Move()
	{
        if (m_launcherRate != m_moveRateTarget)
        {
            if (m_launcherRate < m_moveRateTarget)
            {
                // Rate changes by at most 1 / m_launcherSpeedupTime per second, which is 2 per
                // second with 0.5.
                m_launcherRate = Mathf.Min(m_moveRateTarget, m_launcherRate + (1.0f / m_launcherSpeedupTime) * Time.fixedDeltaTime);
            }
            else
            {
                m_launcherRate = Mathf.Max(m_moveRateTarget, m_launcherRate - (1.0f / m_launcherSpeedupTime) * Time.fixedDeltaTime);
            }
        }

        float halfMoveTime = m_moveTime * m_moveScale / 2;
        // Track centre in timer units, so the turning points are centre ± half of m_moveTime
        // scaled by m_moveScale; with scale 1 that is 0 and 11.
        float moveCentre = m_moveTime / 2;

		m_moveTimer += Time.fixedDeltaTime * m_launcherRate;

		// The rate is flipped only if it still points outward, so an overshoot does not turn the
		// launcher back and forth.
		if (m_moveTimer <= moveCentre - halfMoveTime) // move right if going left and direct control
        {
            if (m_launcherRate < 0)
            {
                ChangeMovingDirection(1.0f);
                m_launcherRate = -m_launcherRate;
            }
        }
        else if (m_moveTimer >= moveCentre + halfMoveTime)
        {
            if (m_launcherRate > 0)
            {
                ChangeMovingDirection(-1.0f);
                m_launcherRate = -m_launcherRate;
            }
        }
	}

    void Pitch(float speedMultiplier)
    {
        // A zero timer means not pitching, and then the pitch holds at its resting value.
        if (m_pitchTimer != 0)
        {
            m_pitchTimer += Time.fixedDeltaTime * speedMultiplier;
       
            if (m_pitchTimer > m_pitchTime && speedMultiplier > 0)
            {
                m_pitchTimer = m_pitchTime;
            }
            else if (m_pitchTimer <= 0.0f && speedMultiplier < 0.0f)
            {
                // Lowering stops at zero, and StopPitching puts the ramp back at m_minPitch.
                StopPitching();
            }
        }

        // Pitch angles are negative, so the ramp rotates from -2 to -15 degrees about x as the
        // portion goes from 0 to 1.
        m_pitch = Mathf.Lerp(-m_minPitch, -m_maxPitch, GameHelpers.EaseInOut(GetPitchPortion()));// use inout not linear to do the same while in motion.
    }

    // For Pitch, rather than just a boolean check i have used a reserved float (timer) that can hold more information.
    bool IsPitching
    {
        get
        {
            return m_pitchTimer > 0;
        }
    }

    // If previously begun a pitch but exited during it i need to reverse it from halfway, otherwise games too quickly
    void LowerRamp()
    {
        // A ramp raised less than halfway is mirrored, so a timer of 0.1 becomes 0.4 and lowering
        // takes as long as the raise did.
        if (m_pitchTimer < m_pitchTime / 2) // Halfway thing...
            m_pitchTimer = m_pitchTime - m_pitchTimer;
    }

    void StartPitching()
    {
        // Starts one step in so the timer is above zero; IsPitching and Pitch both read zero as
        // idle.
        m_pitchTimer = Time.fixedDeltaTime;
    }

    void StopPitching()
    {
        m_pitchTimer = 0;
        m_pitch = -m_minPitch;
    }

    float GetPitchPortion()
    {
        return m_pitchTimer / m_pitchTime;
    }

    #endregion UpdateFunctions

    #region OneUpDatesAll

    public void UpdateTranslation(bool hasWaveMotion)
    {
        // ease the movement for a more human feel
        float moveLerpT = GameHelpers.EaseInOut(m_moveTimer / m_moveTime);

        transform.position = Vector3.Lerp(m_StartMarker.position, m_EndMarker.position, moveLerpT);
        transform.position += m_launcherHideOffset;

        // m_pitch is calculated separately

        m_yaw = Mathf.Lerp(-m_moveRotation / 2, m_moveRotation / 2, moveLerpT);

        // Add motion on top from the rolling and bobbing of the launcher and duck
        if (hasWaveMotion)
        {
            RollWaveMaker.Update(Time.fixedDeltaTime);
            PitchWaveMaker.Update(Time.fixedDeltaTime);

            transform.rotation = Quaternion.Euler(m_pitch + PitchWaveMaker.GetWaveSize(), m_yaw, RollWaveMaker.GetWaveSize());
        }
        else
        {
            RollWaveMaker.Reset();
            PitchWaveMaker.Reset();

            transform.rotation = Quaternion.Euler(m_pitch, m_yaw, 0f);
        }
    }

    #endregion UpdateFunctions

    #region DuckManagement

    public override void TakeADuck(Duck duck)
    {
        m_duck = duck;

        Transform duckTransform = duck.transform;
        // Needs a child named Start_Point.
        Transform startPoint = transform.Find(START_POINT_NAME);
        duckTransform.parent = transform;
        duckTransform.localPosition = startPoint.localPosition;
        duckTransform.localRotation = Quaternion.Euler(0, 0, 0);
        duckTransform.localScale = k_duckScale;

        FreezeDuck(duck);

        // Clears every rigidbody constraint after FreezeDuck, leaving the duck free to rotate and
        // move once thrust applies.
        duckTransform.rigidbody.constraints = 0;
        m_duck.enabled = true;
		m_duck.OnPutOnLauncher();
    }


    public bool DuckIsAvailable()
    {
        return m_oldDuck != null;
    }

    public override Duck GiveADuck(Transform newParent)
    {
        // The launched duck comes first; the duck on the ramp is handed out only if there is no
        // launched duck, and otherwise stays on the ramp.
        Duck duck = m_oldDuck;
        if (duck == null)
        {
            duck = m_duck;
            m_duck = null;
        }
        m_oldDuck = null;

        return duck;
    }

    public void TakeADuckFromBrace()
    {
        Duck duck = BraceInstance.GiveADuck(null);
        TakeADuck(duck);
    }

    public void GiveADuckToBrace()
    {
        if (m_duck != null)
        {
            Duck duck = m_duck;
            BraceInstance.TakeADuck(duck);
            m_duck = null;
        }
    }

    public override int GetDuckCount()
    {
        // Never more than 1, even when both references are set.
        return m_duck != null || m_oldDuck != null ? 1 : 0;
    }

    public override List<Duck> GetDucks()
    {
        List<Duck> ducks = new List<Duck>();
        if (m_duck != null)
        {
            ducks.Add(m_duck);
        }
        return ducks;
    }

    #endregion DuckManagement

    SimpleStateMachine.StateUpdateHandler GetLauncherState()
    {
        return m_stateMachine.CurrentState;
    }

    void SetLauncherState(SimpleStateMachine.StateUpdateHandler newState)
    {
        m_stateMachine.SetState(newState);
    }

	#region Catching

	// Might have width.  
	private void OnCollisionEnter(Collision collision)
	{
		if (IsHiding)
		{
			Collider other	= collision.collider;
			if (other.tag == "Duck")
			{
				Duck duck = other.gameObject.GetComponent<Duck>();
				// Takes a duck only when the ramp is empty.
				if (m_duck == null && duck != m_duck)
				{
					TakeADuck(duck);
				}
			}
		}
	}

    private bool CheckIfDucksInRange(bool showTheCatcher)
    {
        bool inRange = m_catchFrustrum.DuckIsInRange();

        if (inRange && showTheCatcher)
        {
            ShowTheCatcher();
        }

        // Queries the frustrum again after any state change, not using the cached result.
        return m_catchFrustrum.DuckIsInRange();
    }

    #endregion Catching
}
