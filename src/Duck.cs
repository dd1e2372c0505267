/*
 * Simulates one rigid-body duck with a state machine that runs one state handler per physics step.
 * Each FixedUpdate passes the elapsed state time to that handler and then drains the short water
 * and slide contact timers. Trigger and collision callbacks re-arm those timers, and the flying,
 * swimming and sliding handlers read them to switch state, so contact must be reported every
 * physics step. Swimming combines two-buoy buoyancy, nitro-boosted thrust, wall look-ahead
 * steering, heading correction and a stuck detector that starts a backing-up manoeuvre. Public
 * On... and Start... methods let outside code force launcher, stun, U-turn, dive and nest states.
 */
using System;
using System.Collections.Generic;
using Pinball;
using UnityEngine;
using Utility;

public class Duck : MonoBehaviour
{
	public int ID { get; set; }

	/// <summary>
	/// True only while the parent transform is tagged "Launcher"; OnTriggerExit clears the parent,
	/// which is what releases UpdateLaunching.
	/// </summary>
	private bool IsOnLauncher
	{
		get
		{
			return transform.parent != null && transform.parent.tag == "Launcher";
		}
	}

	/// <summary>
	/// A countdown rather than a flag: setting true refills it to 0.04 s and UpdateTimers drains
	/// it. It stays true only while OnTriggerStay keeps re-arming it; with a 0.02 s step, about two
	/// steps without contact make it false.
	/// </summary>
	public bool IsInWater
	{
		get
		{
			return m_inWaterTimer > 0f;
		}
		private set
		{
			m_inWaterTimer = ((!value) ? 0f : k_inWaterTimerConst);
		}
	}

	/// <summary>
	/// Same countdown scheme as IsInWater, re-armed by OnCollisionStay against a "Slide" collider.
	/// </summary>
	private bool IsOnSlide
	{
		get
		{
			return m_onSlideTimer > 0f;
		}
		set
		{
			m_onSlideTimer = ((!value) ? 0f : k_onSlideTimerConst);
		}
	}

	private bool IsStunned
	{
		get
		{
			return m_stateMachine.CurrentState == UpdateStun;
		}
	}

	/// <summary>
	/// Set by StartNesting and cleared by UpdateNesting3 or UpdatePreLaunching.
	/// </summary>
	public bool IsNested
	{
		get
		{
			return m_nest != null;
		}
	}

	private void HandleWaterEntry()
	{
		VFX.StartSwimming();
		Sounds.PlaySplash();
		DAnimator.PlayAnimation(DuckAnimator.LANDING, false);
	}

	/// <summary>
	/// VFX may be absent, so it is checked before the swimming effect is stopped.
	/// </summary>
	private void HandleWaterExit()
	{
		if (VFX)
		{
			VFX.StopVFXOfType(DuckVfx.DuckVFXType.SWIMMING);
		}
	}

	/// <summary>
	/// Both buoy children are looked up by name, and their positions are read later for buoyancy
	/// and for thrust points.
	/// </summary>
	private void Awake()
	{
		m_stateMachine = new SimpleStateMachine(null);
		m_buoys = new List<Transform>();
		m_frontBuoy = transform.FindChild(FRONT_BUOY_NAME);
		m_buoys.Add(m_frontBuoy);
		m_rearBuoy = transform.FindChild(REAR_BUOY_NAME);
		m_buoys.Add(m_rearBuoy);
		// A duck created with a parent, such as one placed on the launcher, starts idle instead of
		// flying; a flying one starts with a full watchdog.
		if (transform.parent == null)
		{
			ResetWatchDog();
			m_stateMachine.SetState(UpdateFlying);
		}
		else
		{
			// Setting false switches to UpdateIdle.
			PhysicsEnabled = false;
		}
		// Clears both contact timers so that the first state does not see stale contact.
		IsInWater = false;
		IsOnSlide = false;
	}

	/// <summary>
	/// Reactivates the object and parks it in UpdatePreLaunching, which resets the state left over
	/// from any earlier run.
	/// </summary>
	public void OnPutOnLauncher()
	{
		gameObject.SetActive(true);
		m_stateMachine.SetState(UpdatePreLaunching);
	}

	public void OnStartLaunching()
	{
		m_stateMachine.SetState(UpdateLaunching);
	}

	/// <summary>
	/// Only records the nest; UpdateSwimming sees IsNested on a later step and moves to
	/// UpdateNesting1.
	/// </summary>
	public void StartNesting(PinballGameObject nest)
	{
		m_nest = nest;
	}

	/// <summary>
	/// Ignored unless the duck is in UpdateNesting1, so early or repeated calls do nothing.
	/// </summary>
	public void OnStartNestingValhalla()
	{
		if (m_stateMachine.CurrentState == UpdateNesting1)
		{
			m_stateMachine.SetState(UpdateNesting2);
		}
	}

	public void OnStartStun()
	{
		m_stateMachine.SetState(UpdateStun);
	}

	public void OnStartUTurn()
	{
		m_stateMachine.SetState(UpdateBackup);
	}

	private void OnDestroy()
	{
	}

	private void FixedUpdate()
	{
		// The handler runs before the timers drain, so it still sees contact that the callbacks
		// reported after the previous step.
		m_stateMachine.Update(Time.fixedDeltaTime);
		UpdateTimers();
	}

	/// <summary>
	/// The handlers treat a stateTimer of zero as entry into the state and do their one-time setup
	/// then.
	/// </summary>
	public void UpdateIdle(float stateTimer)
	{
		if (stateTimer == 0f && VFX)
		{
			VFX.StopVFXOfType(DuckVfx.DuckVFXType.SWIMMING);
		}
	}

	/// <summary>
	/// On entry, resets the contact timers, thrust, nest, watchdog, animation and effects.
	/// </summary>
	public void UpdatePreLaunching(float stateTimer)
	{
		if (stateTimer == 0f)
		{
			IsInWater = false;
			IsOnSlide = false;
			m_engineThrust = 0f;
			m_nest = null;
			ResetWatchDog();
			DAnimator.PlayAnimation(DuckAnimator.IDLE, false);
			if (VFX)
			{
				VFX.StopAllVFX();
			}
		}
	}

	public void UpdateLaunching(float stateTimer)
	{
		if (stateTimer == 0f)
		{
			SetDrag(m_airDrag);
			SetAngularDrag(m_normalAngularDrag);
		}
		// Waits while the duck is parented to the launcher; once it is released, plays the launch
		// feedback and starts flying.
		if (!IsOnLauncher)
		{
			Sounds.PlayStinger();
			MonoSingleton<VfxPlayer>.Instance.Play("launch_duck1", transform.position, transform.rotation, null, true);
			m_stateMachine.SetState(UpdateFlying);
		}
	}

	private void UpdateFlying(float stateTimer)
	{
		if (stateTimer == 0f)
		{
			SetDrag(m_airDrag);
			SetAngularDrag(m_normalAngularDrag);
			DAnimator.PlayAnimation(DuckAnimator.FLY, false);
		}
		UpdateAirMovement();
		UpdateWatchdog();
		ApplyGravity();
		// Water contact wins when both the water and slide timers are set.
		if (IsInWater)
		{
			m_stateMachine.SetState(UpdateSwimming);
		}
		else if (IsOnSlide)
		{
			m_stateMachine.SetState(UpdateSliding);
		}
	}

	private void UpdateSwimming(float stateTimer)
	{
		if (stateTimer == 0f)
		{
			SetDrag(m_waterDrag);
			SetAngularDrag(m_waterAngularDrag);
			HandleWaterEntry();
			StartLookAhead();
		}
		UpdateFloating();
		UpdateMoveUpField();
		UpdateWatchdog();
		// This is the parameterless heading correction for the return phase, not the
		// UpdateReturning state handler.
		UpdateReturning();
		UpdateLookAhead();
		UpdateDuckEngine(1f);
		// May switch to UpdateBackup partway through the step; the transitions below can still
		// override that within the same step.
		UpdateKeepDuckMoving();
		ApplyGravity();
		if (!IsInWater)
		{
			HandleWaterExit();
			if (IsOnSlide)
			{
				m_stateMachine.SetState(UpdateSliding);
			}
			else
			{
				m_stateMachine.SetState(UpdateFlying);
			}
		}
		else if (IsNested)
		{
			m_stateMachine.SetState(UpdateNesting1);
		}
	}

	private void UpdateStun(float stateTimer)
	{
		float engineLerp = 0f;
		if (stateTimer == 0f)
		{
			DAnimator.PlayAnimation(DuckAnimator.COLLISION, false);
			Sounds.PlayDuckCall();
		}
		// At a stateTimer of 1.25, dragLerp is (1.25-0.75)/(1.75-0.75)=0.5, so drag is Lerp(0.5,
		// 10, 0.5)=5.25 with the default water drag.
		float dragLerp = SubStatePortion(stateTimer, k_stunnedTime, k_stunEaseOutTime);
		SetAngularDrag(Mathf.Lerp(k_stunAngularDrag, m_normalAngularDrag, dragLerp));
		SetDrag(Mathf.Lerp(k_stunDrag, m_waterDrag, dragLerp));
		// Thrust ramps from 0 at 1.75 s to full at 2.25 s, the time at which the state returns to
		// swimming.
		engineLerp = SubStatePortion(stateTimer, k_stunEaseOutTime, k_thrustRecoverTime);
		if (stateTimer >= k_thrustRecoverTime)
		{
			m_stateMachine.SetState(UpdateSwimming);
		}
		UpdateFloating();
		UpdateMoveUpField();
		UpdateSpinSnap();
		UpdateDuckEngine(engineLerp);
		UpdateKeepDuckMoving();
		// Re-centres the stuck box every step, so the stun itself never triggers a U-turn.
		ResetMovingBox();
		ApplyGravity();
	}

	/// <summary>
	/// Sliding applies no thrust; it only clears the rotation constraints and applies gravity.
	/// </summary>
	private void UpdateSliding(float stateTimer)
	{
		UpdateSlideMovement();
		ApplyGravity();
		if (IsInWater)
		{
			m_stateMachine.SetState(UpdateSwimming);
		}
		else if (!IsOnSlide)
		{
			m_stateMachine.SetState(UpdateFlying);
		}
	}

	/// <summary>
	/// The engine is off here; the duck only floats until OnStartNestingValhalla advances it.
	/// </summary>
	public void UpdateNesting1(float stateTimer)
	{
		if (stateTimer == 0f)
		{
			VFX.StopVFXOfType(DuckVfx.DuckVFXType.SWIMMING);
			VFX.StartVFXOfType(DuckVfx.DuckVFXType.NESTING);
			DAnimator.PlayAnimation(DuckAnimator.NEST, false);
			Sounds.PlayDuckCall();
		}
		UpdateFloating();
		ApplyGravity();
	}

	public void UpdateNesting2(float stateTimer)
	{
		UpdateFloating();
		ApplyGravity();
		// A complete loot set takes the level-up branch; otherwise the state waits until the nest
		// reports that it is hiding.
		if (Inventory.HasCompleteLootSet())
		{
			m_stateMachine.SetState(UpdateNesting2a);
		}
		else if (m_nest.IsHiding)
		{
			m_stateMachine.SetState(UpdateNesting3);
		}
	}

	public void UpdateNesting2a(float stateTimer)
	{
		// Levelling up, the sound and the telemetry event fire once, on entry.
		if (stateTimer == 0f)
		{
			Inventory.LevelUp();
			Sounds.PlayValhalla();
			MonoSingleton<TelemetryManager>.Instance.OnTriggerTrip(TelemetryManager.TriggerTypes.DUCK_VALHALA, string.Empty, 0);
		}
		UpdateFloating();
		ApplyGravity();
		// Leaves only after at least k_valhallaTime (2 s) and once the nest is hiding.
		if (stateTimer >= k_valhallaTime && m_nest.IsHiding)
		{
			m_stateMachine.SetState(UpdateNesting3);
		}
	}

	public void UpdateNesting3(float stateTimer)
	{
		// After 0.75 s, returns to swimming with a fresh watchdog and clears m_nest, so
		// UpdateSwimming does not re-enter nesting.
		if (stateTimer >= k_nestWaitTime)
		{
			ResetWatchDog();
			Sounds.PlayDuckCall();
			m_stateMachine.SetState(UpdateSwimming);
			m_nest.IsHidden = true;
			m_nest = null;
		}
	}

	private void UpdateBackup(float stateTimer)
	{
		float engineLerp = 0f;
		if (stateTimer == 0f)
		{
			StartLookAhead();
			Sounds.PlayDuckCall();
		}
		// Zero for the first 0.25 s, then ramps negative: -0.5 at 0.625 s and -1 at 1 s. Negative
		// thrust pushes from the tail, so the duck reverses.
		engineLerp = -SubStatePortion(stateTimer, k_preBackupTime, k_endBackupTime);
		if (engineLerp < 0f)
		{
			// Adds extra yaw while reversing so that the duck turns away.
			ApplyAngularAccelleration(k_preBackupAngularAccelleration);
		}
		if (stateTimer >= k_endBackupTime)
		{
			m_stateMachine.SetState(UpdateSwimming);
		}
		UpdateFloating();
		UpdateDuckEngine(engineLerp);
		ApplyGravity();
	}

	/// <summary>
	/// Moves the duck kinematically, with no forces, along three eased legs. It drops 4 units over
	/// 0–0.5 s, travels to 4 units below the target over 0.5–2 s, then rises to 1 unit below the
	/// target while copying its rotation over 2–2.5 s. For example, at 1.25 s the second leg's
	/// portion is 0.5 before easing. m_diveTarget must have been set by StartDiving.
	/// </summary>
	private void UpdateDiving(float stateTimer)
	{
		if (stateTimer == 0f)
		{
			m_startDivePosition = transform.position;
			Sounds.PlayDuckCall();
		}
		Vector3 from;
		Vector3 to;
		float legPortion;
		if (stateTimer < m_diveTime1)
		{
			from = m_startDivePosition;
			to = m_startDivePosition + m_diveOffset1;
			legPortion = SubStatePortion(stateTimer, 0f, m_diveTime1);
		}
		else if (stateTimer < m_diveTime2)
		{
			from = m_startDivePosition + m_diveOffset1;
			to = m_diveTarget.transform.position + m_diveOffset1;
			legPortion = SubStatePortion(stateTimer, m_diveTime1, m_diveTime2);
		}
		else
		{
			from = m_diveTarget.transform.position + m_diveOffset1;
			to = m_diveTarget.transform.position + m_diveOffset2;
			legPortion = SubStatePortion(stateTimer, m_diveTime2, m_diveTime3);
			transform.rotation = m_diveTarget.rotation;
		}
		legPortion = GameHelpers.EaseIn(legPortion);
		transform.position = Vector3.Lerp(from, to, legPortion);
		if (stateTimer >= m_diveTime3)
		{
			m_stateMachine.SetState(UpdateSwimming);
		}
	}

	public void StartDiving(Transform target)
	{
		m_diveTarget = target;
		m_stateMachine.SetState(UpdateDiving);
	}

	/// <summary>
	/// Like swimming, but without look-ahead, heading correction or the nest check; it leaves for
	/// flying when water contact lapses.
	/// </summary>
	private void UpdateReturning(float stateTimer)
	{
		if (stateTimer == 0f)
		{
			SetDrag(m_waterDrag);
			SetAngularDrag(m_waterAngularDrag);
		}
		UpdateFloating();
		UpdateDuckEngine(1f);
		UpdateKeepDuckMoving();
		ApplyGravity();
		if (!IsInWater)
		{
			m_stateMachine.SetState(UpdateFlying);
		}
	}

	/// <summary>
	/// Timers drain only while positive; overshooting below zero still reads as false.
	/// </summary>
	private void UpdateTimers()
	{
		if (IsInWater)
		{
			m_inWaterTimer -= Time.fixedDeltaTime;
		}
		if (IsOnSlide)
		{
			m_onSlideTimer -= Time.fixedDeltaTime;
		}
	}

	/// <summary>
	/// Treats world y = 0 as the surface: each submerged buoy gets an upward impulse of buoyancy ×
	/// depth², capped at the maximum. At y = -0.3 that is 125 × 0.09 = 11.25; at y = -0.5 it is
	/// 31.25, capped to 25.
	/// </summary>
	private void UpdateFloating()
	{
		rigidbody.constraints = RigidbodyConstraints.None;
		foreach (Transform buoy in m_buoys)
		{
			float y = buoy.position.y;
			if (y < 0f)
			{
				float lift = Mathf.Min(m_buoyancy * y * y, m_maxBuoyancy);
				Vector3 impulse = Vector3.up * lift;
				AddForceAtPosition(impulse, buoy.position);
			}
		}
	}

	private void UpdateSpinSnap()
	{
		if (MonoSingleton<GameController>.Instance.IsTimedTier)
		{
			// |dot-1| < |cos(0.34)-1| holds when forward is within 0.34 rad of world back.
			// Together with a spin above 1.5 rad/s, that case spikes the angular drag to 1000, in
			// timed tiers only.
			bool isSpinningBackward = Mathf.Abs(Vector3.Dot(transform.forward, k_spinCorrectionDirection) - k_cosineZeroDegree) < Mathf.Abs(Mathf.Cos(k_spinCorrectionThresholdAng) - k_cosineZeroDegree) && rigidbody.angularVelocity.magnitude > k_spinCorrectionThresholdAngVel;
			if (isSpinningBackward)
			{
				SetAngularDrag(k_spikeAngularDrag);
			}
		}
	}

	private void StartLookAhead()
	{
		m_turnAcceleration = 0f;
	}

	/// <summary>
	/// A 2-unit ray straight ahead that ignores glancing walls detects a blockage. A side is chosen
	/// once, from two 4-unit rays at ±45°, toward whichever reaches farther; a miss counts as
	/// float.MaxValue, and ties go right. That side is kept until the way ahead clears. Each
	/// blocked step adds 2 × 0.5 = 1 to the Y angular velocity.
	/// </summary>
	private void UpdateLookAhead()
	{
		if (LookForWall(k_lookDistance1, 0f, k_maxHitNormal) < k_lookDistance1)
		{
			if (m_turnAcceleration == 0f)
			{
				float leftDistance = LookForWall(k_lookDistance2, -k_lookAngle, 0f);
				float rightDistance = LookForWall(k_lookDistance2, k_lookAngle, 0f);
				if (leftDistance > rightDistance)
				{
					m_turnAcceleration = -k_lookAheadTurnAccelleration;
				}
				else
				{
					m_turnAcceleration = k_lookAheadTurnAccelleration;
				}
			}
			ApplyAngularAccelleration(m_turnAcceleration);
			Vector3 angularVelocity = rigidbody.angularVelocity;
			angularVelocity.y += m_turnAcceleration;
			rigidbody.angularVelocity = angularVelocity;
		}
		else
		{
			m_turnAcceleration = 0f;
		}
	}

	/// <summary>
	/// Flattens forward onto the horizontal plane, rotates it by lookAngle degrees about Y and
	/// casts from 0.3 above the pivot. It returns the hit distance, or float.MaxValue on a miss.
	/// </summary>
	private float LookForWall(float lookDistance, float lookAngle, float minHitNormal = 0f)
	{
		float wallDistance = float.MaxValue;
		RaycastHit raycastHit;
		Vector3 rayOrigin = transform.position + k_lookOffset;
		Vector3 forward = transform.forward;
		forward.y = 0f;
		Vector3 rayDirection = Quaternion.Euler(0f, lookAngle, 0f) * forward;
		if (Physics.Raycast(rayOrigin, rayDirection, out raycastHit, lookDistance, k_wallLayerMask))
		{
			wallDistance = raycastHit.distance;
			if (minHitNormal > 0f)
			{
				Vector3 hitNormal = new Vector3(raycastHit.normal.x, 0f, raycastHit.normal.z);
				hitNormal = hitNormal.normalized;
				float normalDot = Vector3.Dot(hitNormal, rayDirection);
				// With a minimum set, a hit whose horizontal normal has |dot| below 0.75 with the
				// ray counts as a miss, such as a wall met at under about 49° to the ray.
				if (Mathf.Abs(normalDot) < minHitNormal)
				{
					wallDistance = float.MaxValue;
				}
			}
		}
		Debug.DrawRay(rayOrigin, rayDirection * lookDistance, (wallDistance >= float.MaxValue) ? Color.green : Color.red);
		return wallDistance;
	}

	private void UpdateMoveUpField()
	{
		if (MonoSingleton<GameController>.Instance.IsTimedTier)
		{
			TurnTowardHeadingWithAcceleration(Vector3.forward, m_upfieldAngularAccelleration);
		}
	}

	private void UpdateReturning()
	{
		if (MonoSingleton<GameController>.Instance.IsDuckReturnPhase)
		{
			TurnTowardHeadingWithAcceleration(Vector3.back, m_downfieldAngularAccelleration);
			DAnimator.UpdateReturing();
		}
	}

	/// <summary>
	/// Leaves deviations of up to 30° alone; beyond that, TurnTowardAngleRelative adds a fixed yaw
	/// acceleration each step in the sign of AngleSigned.
	/// </summary>
	private void TurnTowardHeadingWithAcceleration(Vector3 targetHeading, float angularAcceleration)
	{
		Vector3 heading = transform.rotation * Vector3.forward;
		float deltaAngle = GameHelpers.AngleSigned(heading, targetHeading, Vector3.up);
		if (Mathf.Abs(deltaAngle) > m_headingAngleRange)
		{
			TurnTowardAngleRelative(deltaAngle, angularAcceleration);
		}
	}

	private void ResetMovingBox()
	{
		// The box is 0.5 × 3 × 0.5 around the pivot, so the duck must move 0.25 horizontally to
		// leave it.
		m_keepMovingBox = new Bounds(transform.position, k_keepMovingBoxSize);
		m_keepMovingTimer = k_keepMovingTime;
	}

	/// <summary>
	/// Staying inside the box for 0.3 s starts a U-turn; leaving it re-centres the box and restarts
	/// the timer.
	/// </summary>
	private void UpdateKeepDuckMoving()
	{
		if (!m_keepMovingBox.Contains(transform.position))
		{
			ResetMovingBox();
		}
		else
		{
			m_keepMovingTimer -= Time.fixedDeltaTime;
			if (m_keepMovingTimer <= 0f)
			{
				OnStartUTurn();
			}
		}
	}

	private void ResetWatchDog()
	{
		m_watchDogTimer = m_watchDogTime;
	}

	/// <summary>
	/// Counts down only in flying and swimming. Once it expires it calls HandleADuckReturn every
	/// step until ResetWatchDog runs.
	/// </summary>
	private void UpdateWatchdog()
	{
		m_watchDogTimer -= Time.fixedDeltaTime;
		if (m_watchDogTimer <= 0f)
		{
			MonoSingleton<GameController>.Instance.HandleADuckReturn(this, false);
		}
	}

	private void UpdateSlideMovement()
	{
		rigidbody.constraints = RigidbodyConstraints.None;
	}

	/// <summary>
	/// Yaw is frozen in the air; floating and sliding clear all constraints.
	/// </summary>
	private void UpdateAirMovement()
	{
		rigidbody.constraints = RigidbodyConstraints.FreezeRotationY;
	}

	private void SetAngularDrag(float newDrag)
	{
		rigidbody.angularDrag = newDrag;
	}

	private void ApplyAngularAccelleration(float accel)
	{
		Vector3 angularVelocity = rigidbody.angularVelocity;
		angularVelocity.y += accel;
		rigidbody.angularVelocity = angularVelocity;
	}

	private void SetDrag(float newDrag)
	{
		rigidbody.drag = newDrag;
	}

	/// <summary>
	/// Maps stateTimer onto 0–1 across [startTime, endTime], clamped; for example, (1.25, 0.75,
	/// 1.75) gives 0.5.
	/// </summary>
	private float SubStatePortion(float stateTimer, float startTime, float endTime)
	{
		return Mathf.Clamp((stateTimer - startTime) / (endTime - startTime), 0f, 1f);
	}

	/// <summary>
	/// Gravity is added here as an impulse per step at the keel point, which in water sits
	/// m_keelLength below the pivot along local down.
	/// </summary>
	private void ApplyGravity()
	{
		Vector3 impulse = Physics.gravity * Time.fixedDeltaTime;
		AddForceAtDuckPart(impulse, DuckPart.KEEL);
	}

	public void PickUpJellyBean()
	{
	}

	/// <summary>
	/// Ignored while flying. The thrust is horizontal: positive thrust pushes at the front buoy and
	/// negative at the rear buoy.
	/// </summary>
	public void ApplyThrust(float amount)
	{
		if (m_stateMachine.CurrentState != UpdateFlying)
		{
			Vector3 heading = transform.rotation * Vector3.forward;
			DuckPart duckpart = (amount < 0f) ? DuckPart.TAIL : DuckPart.HEAD;
			heading.y = 0f;
			AddForceAtDuckPart(heading.normalized * amount, duckpart);
		}
	}

	private void UpdateDuckEngine(float percentageThrust)
	{
		m_engineThrust = 0f;
		// Nitro granted by GiveNitro is loaded once, as rate × step, then the rate is cleared; the
		// tank is capped at 1.2.
		if (m_nitroLoadRate > 0f)
		{
			m_nitroTank = Mathf.Min(m_nitroTank + m_nitroLoadRate * Time.fixedDeltaTime, m_nitroTankSize);
			m_nitroLoadRate = 0f;
		}
		if (m_nitroTank > 0f)
		{
			m_nitroTank -= m_nitroBurnRate * Time.fixedDeltaTime;
			// Burns 1.5 per second. With a tank of 0.5, t is 0.5 and thrust is 1.125; any tank of
			// 1 or more gives the full 1.25.
			float t = Mathf.Min(m_nitroTank / m_nitroFullThrustSize, 1f);
			m_engineThrust = Mathf.Lerp(m_lowSpeedThrust, m_highSpeedThrust, t);
		}
		else
		{
			m_engineThrust = m_lowSpeedThrust;
		}
		// percentageThrust scales the result and may be negative, which reverses the push.
		m_engineThrust *= percentageThrust;
		ApplyThrust(m_engineThrust);
	}

	public void AddForceAtPosition(Vector3 impulse, Vector3 position)
	{
		rigidbody.AddForceAtPosition(impulse, position, ForceMode.Impulse);
	}

	/// <summary>
	/// DEFAULT uses the pivot; KEEL drops below the pivot only while in water.
	/// </summary>
	public void AddForceAtDuckPart(Vector3 impulse, DuckPart duckpart)
	{
		Vector3 position = transform.position;
		switch (duckpart)
		{
		case DuckPart.HEAD:
			position = m_frontBuoy.transform.position;
			break;
		case DuckPart.TAIL:
			position = m_rearBuoy.transform.position;
			break;
		case DuckPart.KEEL:
		{
			float keelOffset = (!IsInWater) ? 0f : m_keelLength;
			position += transform.rotation * Vector3.down * keelOffset;
			break;
		}
		}
		AddForceAtPosition(impulse, position);
	}

	/// <summary>
	/// Errors within 2° are ignored; otherwise a fixed amount is added to yaw velocity in the sign
	/// of deltaAngle.
	/// </summary>
	public void TurnTowardAngleRelative(float deltaAngle, float angularAccelleration)
	{
		if (Mathf.Abs(deltaAngle) > k_turningAccuracy)
		{
			Vector3 angularVelocity = rigidbody.angularVelocity;
			if (deltaAngle >= 0f)
			{
				angularVelocity.y += angularAccelleration;
			}
			else
			{
				angularVelocity.y -= angularAccelleration;
			}
			rigidbody.angularVelocity = angularVelocity;
		}
	}

	/// <summary>
	/// Means "not idle". Setting true does nothing, so callers must choose another state
	/// themselves.
	/// </summary>
	public bool PhysicsEnabled
	{
		get
		{
			return m_stateMachine.CurrentState != UpdateIdle;
		}
		set
		{
			if (!value)
			{
				m_stateMachine.SetState(UpdateIdle);
			}
		}
	}

	/// <summary>
	/// True only in the two early nesting states and the two launcher states.
	/// </summary>
	public bool IsSlaved
	{
		get
		{
			SimpleStateMachine.StateUpdateHandler currentState = m_stateMachine.CurrentState;
			return currentState == UpdateNesting1 || currentState == UpdateNesting2 || currentState == UpdateLaunching || currentState == UpdatePreLaunching;
		}
	}

	/// <summary>
	/// Held until the next UpdateDuckEngine consumes it; a later call made before that overwrites
	/// it.
	/// </summary>
	public void GiveNitro(float nitroLoadRate)
	{
		m_nitroLoadRate = nitroLoadRate;
	}

	private void OnTriggerExit(Collider other)
	{
		if (m_stateMachine.CurrentState == UpdateLaunching && other.CompareTag("Launch_Trigger"))
		{
			transform.parent = null;
		}
	}

	/// <summary>
	/// Called each physics step while overlapping, which keeps the 0.04 s countdown topped up.
	/// </summary>
	private void OnTriggerStay(Collider other)
	{
		if (other.CompareTag("WaterSurface"))
		{
			IsInWater = true;
		}
	}

	private void OnCollisionStay(Collision collision)
	{
		if (collision.collider.CompareTag("Slide"))
		{
			IsOnSlide = true;
		}
	}

	public void OnResetSkin()
	{
		DAnimator.ResetAnimator();
	}

	/// <summary>
	/// Lazily cached lookup on this object, as are Sounds and DAnimator; VFX also searches the
	/// children.
	/// </summary>
	public DuckInventory Inventory
	{
		get
		{
			if (m_duckInventory == null)
			{
				m_duckInventory = GetComponent<DuckInventory>();
			}
			return m_duckInventory;
		}
	}

	public DuckSounds Sounds
	{
		get
		{
			if (m_duckSounds == null)
			{
				m_duckSounds = GetComponent<DuckSounds>();
			}
			return m_duckSounds;
		}
	}

	public DuckVfx VFX
	{
		get
		{
			if (m_duckVfx == null)
			{
				m_duckVfx = GetComponentInChildren<DuckVfx>();
			}
			return m_duckVfx;
		}
	}

	private DuckAnimator DAnimator
	{
		get
		{
			if (m_duckAnimator == null)
			{
				m_duckAnimator = GetComponent<DuckAnimator>();
			}
			return m_duckAnimator;
		}
	}

	public DuckPhotoHolder DuckPhoto
	{
		get
		{
			if (m_duckPhoto == null)
			{
				m_duckPhoto = GetChildWithName<DuckPhotoHolder>("duck_photo");
			}
			return m_duckPhoto;
		}
	}

	/// <summary>
	/// Returns null when the named child is absent or lacks the component.
	/// </summary>
	private T GetChildWithName<T>(string name) where T : Component
	{
		T result = null;
		Transform child = transform.FindChild(name);
		if (child)
		{
			result = child.GetComponent<T>();
		}
		return result;
	}

	private const float k_inWaterTimerConst = 0.04f;

	private const float k_onSlideTimerConst = 0.04f;

	private const float k_nestWaitTime = 0.75f;

	private const float k_valhallaTime = 2f;

	private float m_engineThrust;

	private float m_inWaterTimer;

	private float m_onSlideTimer;

	/// <summary>
	/// Nitro fuel; it can dip slightly below zero after a burn, which then reads as empty.
	/// </summary>
	private float m_nitroTank;

	private float m_nitroLoadRate;

	private Vector3 m_startDivePosition;

	private Transform m_diveTarget;

	private Transform m_frontBuoy;

	private Transform m_rearBuoy;

	private List<Transform> m_buoys;

	private SimpleStateMachine m_stateMachine;

	private const float k_stunDrag = 0.5f;

	public const float k_stunAngularDrag = 0f;

	private const float k_stunnedTime = 0.75f;

	private const float k_stunEaseOutTime = 1.75f;

	private const float k_thrustRecoverTime = 2.25f;

	private const float k_turningAccuracy = 2f;

	private const string FRONT_BUOY_NAME = "Buoy_Front";

	private const string REAR_BUOY_NAME = "Buoy_Rear";

	private DuckVfx m_duckVfx;

	private DuckAnimator m_duckAnimator;

	private DuckInventory m_duckInventory;

	private DuckSounds m_duckSounds;

	private DuckPhotoHolder m_duckPhoto;

	private PinballGameObject m_nest;

	private Bounds m_keepMovingBox;

	private float m_keepMovingTimer;

	private const float k_keepMovingTime = 0.3f;

	/// <summary>
	/// Counts down from m_watchDogTime (30 s) while flying or swimming.
	/// </summary>
	private float m_watchDogTimer;

	private const float k_lookDistance1 = 2f;

	private const float k_lookDistance2 = 4f;

	private const float k_lookAngle = 45f;

	/// <summary>
	/// Zero means no side is chosen yet; otherwise it holds the ±0.5 yaw step of the current
	/// avoidance.
	/// </summary>
	private float m_turnAcceleration;

	private const float k_maxHitNormal = 0.75f;

	public float m_waterDrag = 10f;

	public float m_airDrag = 1f;

	public float m_slideDrag = 0.3f;

	public float m_normalAngularDrag = 10f;

	public float m_waterAngularDrag = 8f;

	public float m_buoyancy = 125f;

	public float m_maxBuoyancy = 25f;

	public float m_keelLength = 0.5f;

	public float m_lowSpeedThrust = 1f;

	public float m_highSpeedThrust = 1.25f;

	private float m_nitroBurnRate = 1.5f;

	private float m_nitroTankSize = 1.2f;

	private float m_nitroFullThrustSize = 1f;

	public float m_diveTime1 = 0.5f;

	public float m_diveTime2 = 2f;

	public float m_diveTime3 = 2.5f;

	private Vector3 m_diveOffset1 = new Vector3(0f, -4f, 0f);

	private Vector3 m_diveOffset2 = new Vector3(0f, -1f, 0f);

	private Vector3 k_spinCorrectionDirection = Vector3.back;

	private float k_spinCorrectionThresholdAng = 0.34f;

	private float k_cosineZeroDegree = 1f;

	private float k_spinCorrectionThresholdAngVel = 1.5f;

	private float k_spikeAngularDrag = 1000f;

	private float m_upfieldAngularAccelleration = 0.2f;

	private float m_downfieldAngularAccelleration = 0.1f;

	private float m_headingAngleRange = 30f;

	private Vector3 k_keepMovingBoxSize = new Vector3(0.5f, 3f, 0.5f);

	private float m_watchDogTime = 30f;

	private float k_preBackupTime = 0.25f;

	private float k_endBackupTime = 1f;

	private float k_preBackupAngularAccelleration = 0.6f;

	private float k_lookAheadTurnAccelleration = 0.5f;

	private Vector3 k_lookOffset = new Vector3(0f, 0.3f, 0f);

	/// <summary>
	/// LookForWall rays hit only colliders on layers in this mask.
	/// </summary>
	private LayerMask k_wallLayerMask = 512;

	/// <summary>
	/// Chooses where AddForceAtDuckPart applies an impulse.
	/// </summary>
	public enum DuckPart
	{
		DEFAULT,
		HEAD,
		TAIL,
		KEEL
	}
}
