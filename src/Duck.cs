using System;
using System.Collections.Generic;
using Pinball;
using UnityEngine;
using Utility;

/// <summary>
/// Duck controller run as a state machine ticked in FixedUpdate; each UpdateX method is one state
/// and receives the time spent in it.
/// </summary>
public class Duck : MonoBehaviour
{
	public int ID { get; set; }

	private bool IsOnLauncher
	{
		get
		{
			return base.transform.parent != null && base.transform.parent.tag == "Launcher";
		}
	}

	public bool IsInWater
	{
		get
		{
			return this.m_inWaterTimer > 0f;
		}
		private set
		{
			// Water contact is a short countdown refreshed by OnTriggerStay, so a duck counts as
			// in water for 0.04 s after the last trigger contact, about two fixed steps at the
			// default 0.02 s.
			this.m_inWaterTimer = ((!value) ? 0f : Duck.k_inWaterTimerConst);
		}
	}

	private bool IsOnSlide
	{
		get
		{
			return this.m_onSlideTimer > 0f;
		}
		set
		{
			// Same countdown scheme as IsInWater, refreshed by OnCollisionStay on a "Slide"
			// collider.
			this.m_onSlideTimer = ((!value) ? 0f : Duck.k_onSlideTimerConst);
		}
	}

	private bool IsStunned
	{
		get
		{
			// Delegates to the same instance method compare equal, so a new delegate can be tested
			// against the current state.
			return this.m_stateMachine.CurrentState == this.UpdateStun;
		}
	}

	public bool IsNested
	{
		get
		{
			return this.m_nest != null;
		}
	}

	private void HandleWaterEntry()
	{
		this.VFX.StartSwimming();
		this.Sounds.PlaySplash();
		this.DAnimator.PlayAnimation(DuckAnimator.LANDING, false);
	}

	private void HandleWaterExit()
	{
		if (this.VFX)
		{
			this.VFX.StopVFXOfType(DuckVfx.DuckVFXType.SWIMMING);
		}
	}

	private void Awake()
	{
		this.m_stateMachine = new SimpleStateMachine(null);
		this.m_buoys = new List<Transform>();
		this.m_frontBuoy = base.transform.FindChild(Duck.FRONT_BUOY_NAME);
		this.m_buoys.Add(this.m_frontBuoy);
		this.m_rearBuoy = base.transform.FindChild(Duck.REAR_BUOY_NAME);
		this.m_buoys.Add(this.m_rearBuoy);
		// A duck created with a parent, such as one placed on the launcher, starts idle instead of
		// flying; a flying one starts with a full watchdog.
		if (base.transform.parent == null)
		{
			this.ResetWatchDog();
			this.m_stateMachine.SetState(this.UpdateFlying);
		}
		else
		{
			this.PhysicsEnabled = false;
		}
		this.IsInWater = false;
		this.IsOnSlide = false;
	}

	public void OnPutOnLauncher()
	{
		base.gameObject.SetActive(true);
		this.m_stateMachine.SetState(this.UpdatePreLaunching);
	}

	public void OnStartLaunching()
	{
		this.m_stateMachine.SetState(this.UpdateLaunching);
	}

	public void StartNesting(PinballGameObject nest)
	{
		this.m_nest = nest;
	}

	public void OnStartNestingValhalla()
	{
		// Only a duck already settled in the first nesting stage advances; calls in any other
		// state are ignored.
		if (this.m_stateMachine.CurrentState == this.UpdateNesting1)
		{
			this.m_stateMachine.SetState(this.UpdateNesting2);
		}
	}

	public void OnStartStun()
	{
		this.m_stateMachine.SetState(this.UpdateStun);
	}

	public void OnStartUTurn()
	{
		this.m_stateMachine.SetState(this.UpdateBackup);
	}

	private void OnDestroy()
	{
	}

	private void FixedUpdate()
	{
		// The state runs before the contact timers tick down, so a state sees contact set during
		// the previous physics step.
		this.m_stateMachine.Update(Time.fixedDeltaTime);
		this.UpdateTimers();
	}

	public void UpdateIdle(float stateTimer)
	{
		// A stateTimer of zero marks the first tick after entering a state, which is where entry
		// actions run.
		if (stateTimer == 0f && this.VFX)
		{
			this.VFX.StopVFXOfType(DuckVfx.DuckVFXType.SWIMMING);
		}
	}

	public void UpdatePreLaunching(float stateTimer)
	{
		if (stateTimer == 0f)
		{
			// Clears every leftover from the previous run so the duck starts its next launch
			// fresh, including the watchdog.
			this.IsInWater = false;
			this.IsOnSlide = false;
			this.m_engineThrust = 0f;
			this.m_nest = null;
			this.ResetWatchDog();
			this.DAnimator.PlayAnimation(DuckAnimator.IDLE, false);
			if (this.VFX)
			{
				this.VFX.StopAllVFX();
			}
		}
	}

	public void UpdateLaunching(float stateTimer)
	{
		if (stateTimer == 0f)
		{
			this.SetDrag(this.m_airDrag);
			this.SetAngularDrag(this.m_normalAngularDrag);
		}
		// The launch ends when OnTriggerExit unparents the duck from the launcher.
		if (!this.IsOnLauncher)
		{
			this.Sounds.PlayStinger();
			MonoSingleton<VfxPlayer>.Instance.Play("launch_duck1", base.transform.position, base.transform.rotation, null, true);
			this.m_stateMachine.SetState(this.UpdateFlying);
		}
	}

	private void UpdateFlying(float stateTimer)
	{
		if (stateTimer == 0f)
		{
			this.SetDrag(this.m_airDrag);
			this.SetAngularDrag(this.m_normalAngularDrag);
			this.DAnimator.PlayAnimation(DuckAnimator.FLY, false);
		}
		this.UpdateAirMovement();
		this.UpdateWatchdog();
		this.ApplyGravity();
		// Water wins over slide when both contacts are active.
		if (this.IsInWater)
		{
			this.m_stateMachine.SetState(this.UpdateSwimming);
		}
		else if (this.IsOnSlide)
		{
			this.m_stateMachine.SetState(this.UpdateSliding);
		}
	}

	private void UpdateSwimming(float stateTimer)
	{
		if (stateTimer == 0f)
		{
			this.SetDrag(this.m_waterDrag);
			this.SetAngularDrag(this.m_waterAngularDrag);
			this.HandleWaterEntry();
			// Clears any turn direction left over from a previous wall avoidance.
			this.StartLookAhead();
		}
		this.UpdateFloating();
		this.UpdateMoveUpField();
		this.UpdateWatchdog();
		this.UpdateReturning();
		this.UpdateLookAhead();
		this.UpdateDuckEngine(1f);
		this.UpdateKeepDuckMoving();
		this.ApplyGravity();
		if (!this.IsInWater)
		{
			this.HandleWaterExit();
			if (this.IsOnSlide)
			{
				this.m_stateMachine.SetState(this.UpdateSliding);
			}
			else
			{
				this.m_stateMachine.SetState(this.UpdateFlying);
			}
		}
		else if (this.IsNested)
		{
			this.m_stateMachine.SetState(this.UpdateNesting1);
		}
	}

	private void UpdateStun(float stateTimer)
	{
		float engineLerp = 0f;
		if (stateTimer == 0f)
		{
			this.DAnimator.PlayAnimation(DuckAnimator.COLLISION, false);
			this.Sounds.PlayDuckCall();
		}
		// Stun recovery: angular drag and drag ramp back between 0.75 s and 1.75 s, then engine
		// power ramps from 0 to full between 1.75 s and 2.25 s. At 1.25 s drag is halfway from 0.5
		// to the water drag.
		float dragLerp = this.SubStatePortion(stateTimer, Duck.k_stunnedTime, Duck.k_stunEaseOutTime);
		this.SetAngularDrag(Mathf.Lerp(Duck.k_stunAngularDrag, this.m_normalAngularDrag, dragLerp));
		this.SetDrag(Mathf.Lerp(Duck.k_stunDrag, this.m_waterDrag, dragLerp));
		engineLerp = this.SubStatePortion(stateTimer, Duck.k_stunEaseOutTime, Duck.k_thrustRecoverTime);
		if (stateTimer >= Duck.k_thrustRecoverTime)
		{
			this.m_stateMachine.SetState(this.UpdateSwimming);
		}
		this.UpdateFloating();
		this.UpdateMoveUpField();
		this.UpdateSpinSnap();
		this.UpdateDuckEngine(engineLerp);
		this.UpdateKeepDuckMoving();
		// Keeps re-centering the stall box so the recovering duck is never counted as stalled and
		// forced into a U-turn.
		this.ResetMovingBox();
		this.ApplyGravity();
	}

	private void UpdateSliding(float stateTimer)
	{
		this.UpdateSlideMovement();
		this.ApplyGravity();
		if (this.IsInWater)
		{
			this.m_stateMachine.SetState(this.UpdateSwimming);
		}
		else if (!this.IsOnSlide)
		{
			this.m_stateMachine.SetState(this.UpdateFlying);
		}
	}

	public void UpdateNesting1(float stateTimer)
	{
		if (stateTimer == 0f)
		{
			this.VFX.StopVFXOfType(DuckVfx.DuckVFXType.SWIMMING);
			this.VFX.StartVFXOfType(DuckVfx.DuckVFXType.NESTING);
			this.DAnimator.PlayAnimation(DuckAnimator.NEST, false);
			this.Sounds.PlayDuckCall();
		}
		this.UpdateFloating();
		this.ApplyGravity();
	}

	public void UpdateNesting2(float stateTimer)
	{
		this.UpdateFloating();
		this.ApplyGravity();
		// A complete loot set takes the level-up branch first; otherwise the duck waits for the
		// nest to hide.
		if (this.Inventory.HasCompleteLootSet())
		{
			this.m_stateMachine.SetState(this.UpdateNesting2a);
		}
		else if (this.m_nest.IsHiding)
		{
			this.m_stateMachine.SetState(this.UpdateNesting3);
		}
	}

	public void UpdateNesting2a(float stateTimer)
	{
		if (stateTimer == 0f)
		{
			this.Inventory.LevelUp();
			this.Sounds.PlayValhalla();
			// The Valhalla effects run once on entry; the state lasts at least 2 s and then also
			// waits for the nest to hide.
			MonoSingleton<TelemetryManager>.Instance.OnTriggerTrip(TelemetryManager.TriggerTypes.DUCK_VALHALA, string.Empty, 0);
		}
		this.UpdateFloating();
		this.ApplyGravity();
		if (stateTimer >= Duck.k_valhallaTime && this.m_nest.IsHiding)
		{
			this.m_stateMachine.SetState(this.UpdateNesting3);
		}
	}

	public void UpdateNesting3(float stateTimer)
	{
		if (stateTimer >= Duck.k_nestWaitTime)
		{
			this.ResetWatchDog();
			this.Sounds.PlayDuckCall();
			this.m_stateMachine.SetState(this.UpdateSwimming);
			// The nest is marked hidden before the reference is dropped; after this IsNested is
			// false, so swimming does not re-enter nesting.
			this.m_nest.IsHidden = true;
			this.m_nest = null;
		}
	}

	private void UpdateBackup(float stateTimer)
	{
		float engineLerp = 0f;
		if (stateTimer == 0f)
		{
			this.StartLookAhead();
			this.Sounds.PlayDuckCall();
		}
		// Negative thrust reverses the duck: none for the first 0.25 s, then ramping to full
		// reverse at 1 s, while it keeps turning at a fixed rate.
		engineLerp = -this.SubStatePortion(stateTimer, this.k_preBackupTime, this.k_endBackupTime);
		if (engineLerp < 0f)
		{
			this.ApplyAngularAccelleration(this.k_preBackupAngularAccelleration);
		}
		if (stateTimer >= this.k_endBackupTime)
		{
			this.m_stateMachine.SetState(this.UpdateSwimming);
		}
		this.UpdateFloating();
		this.UpdateDuckEngine(engineLerp);
		this.ApplyGravity();
	}

	private void UpdateDiving(float stateTimer)
	{
		if (stateTimer == 0f)
		{
			this.m_startDivePosition = base.transform.position;
			this.Sounds.PlayDuckCall();
		}
		Vector3 from;
		Vector3 to;
		float d;
		// The dive runs in three legs: down by the first offset, across to the target at that
		// depth, then to the second offset under the target. Each leg eases in over its own time
		// window.
		if (stateTimer < this.m_diveTime1)
		{
			from = this.m_startDivePosition;
			to = this.m_startDivePosition + this.m_diveOffset1;
			d = this.SubStatePortion(stateTimer, 0f, this.m_diveTime1);
		}
		else if (stateTimer < this.m_diveTime2)
		{
			from = this.m_startDivePosition + this.m_diveOffset1;
			to = this.m_diveTarget.transform.position + this.m_diveOffset1;
			d = this.SubStatePortion(stateTimer, this.m_diveTime1, this.m_diveTime2);
		}
		else
		{
			from = this.m_diveTarget.transform.position + this.m_diveOffset1;
			to = this.m_diveTarget.transform.position + this.m_diveOffset2;
			d = this.SubStatePortion(stateTimer, this.m_diveTime2, this.m_diveTime3);
			// The final leg snaps the duck's rotation to the target's.
			base.transform.rotation = this.m_diveTarget.rotation;
		}
		d = GameHelpers.EaseIn(d);
		base.transform.position = Vector3.Lerp(from, to, d);
		if (stateTimer >= this.m_diveTime3)
		{
			this.m_stateMachine.SetState(this.UpdateSwimming);
		}
	}

	public void StartDiving(Transform target)
	{
		this.m_diveTarget = target;
		this.m_stateMachine.SetState(this.UpdateDiving);
	}

	private void UpdateReturning(float stateTimer)
	{
		if (stateTimer == 0f)
		{
			this.SetDrag(this.m_waterDrag);
			this.SetAngularDrag(this.m_waterAngularDrag);
		}
		this.UpdateFloating();
		this.UpdateDuckEngine(1f);
		this.UpdateKeepDuckMoving();
		this.ApplyGravity();
		if (!this.IsInWater)
		{
			this.m_stateMachine.SetState(this.UpdateFlying);
		}
	}

	private void UpdateTimers()
	{
		if (this.IsInWater)
		{
			this.m_inWaterTimer -= Time.fixedDeltaTime;
		}
		if (this.IsOnSlide)
		{
			this.m_onSlideTimer -= Time.fixedDeltaTime;
		}
	}

	private void UpdateFloating()
	{
		// Lifts the rotation freeze that air movement sets, so floating can tilt the duck freely.
		base.rigidbody.constraints = RigidbodyConstraints.None;
		foreach (Transform transform in this.m_buoys)
		{
			float y = transform.position.y;
			if (y < 0f)
			{
				// Lift grows with the square of the buoy's depth below y = 0, capped at
				// m_maxBuoyancy. At depth 0.2 it is 125 * 0.04 = 5; past a depth of about 0.45 it
				// stays at the cap of 25.
				float d = Mathf.Min(this.m_buoyancy * y * y, this.m_maxBuoyancy);
				Vector3 impulse = Vector3.up * d;
				this.AddForceAtPosition(impulse, transform.position);
			}
		}
	}

	private void UpdateSpinSnap()
	{
		if (MonoSingleton<GameController>.Instance.IsTimedTier)
		{
			// Triggers when the duck faces within 0.34 rad of straight back while spinning faster
			// than 1.5 rad/s. Very high angular drag then stops the spin.
			bool isSpinningBackward = Mathf.Abs(Vector3.Dot(base.transform.forward, this.k_spinCorrectionDirection) - this.k_cosineZeroDegree) < Mathf.Abs(Mathf.Cos(this.k_spinCorrectionThresholdAng) - this.k_cosineZeroDegree) && base.rigidbody.angularVelocity.magnitude > this.k_spinCorrectionThresholdAngVel;
			if (isSpinningBackward)
			{
				this.SetAngularDrag(this.k_spikeAngularDrag);
			}
		}
	}

	private void StartLookAhead()
	{
		this.m_turnAcceleration = 0f;
	}

	private void UpdateLookAhead()
	{
		// Only walls hit head-on within 2 units start an avoidance turn. Glancing hits, where the
		// normal is within 0.75 of the ray direction, are ignored.
		if (this.LookForWall(Duck.k_lookDistance1, 0f, Duck.k_maxHitNormal) < Duck.k_lookDistance1)
		{
			// The side is chosen once per approach, toward the side whose 45-degree ray is
			// clearer, and kept until the path ahead is clear, so the duck does not flip between
			// turns.
			if (this.m_turnAcceleration == 0f)
			{
				float leftDistance = this.LookForWall(Duck.k_lookDistance2, -Duck.k_lookAngle, 0f);
				float rightDistance = this.LookForWall(Duck.k_lookDistance2, Duck.k_lookAngle, 0f);
				if (leftDistance > rightDistance)
				{
					this.m_turnAcceleration = -this.k_lookAheadTurnAccelleration;
				}
				else
				{
					this.m_turnAcceleration = this.k_lookAheadTurnAccelleration;
				}
			}
			// The turn acceleration is applied twice each step: once here and once by the lines
			// below.
			this.ApplyAngularAccelleration(this.m_turnAcceleration);
			Vector3 angularVelocity = base.rigidbody.angularVelocity;
			angularVelocity.y += this.m_turnAcceleration;
			base.rigidbody.angularVelocity = angularVelocity;
		}
		else
		{
			this.m_turnAcceleration = 0f;
		}
	}

	private float LookForWall(float lookDistance, float lookAngle, float minHitNormal = 0f)
	{
		// float.MaxValue means no qualifying wall was found.
		float wallDistance = float.MaxValue;
		RaycastHit raycastHit;
		Vector3 rayOrigin = base.transform.position + this.k_lookOffset;
		Vector3 forward = base.transform.forward;
		// The ray is flattened to the horizontal so pitching on waves does not aim it at the water
		// or the sky.
		forward.y = 0f;
		Vector3 rayDirection = Quaternion.Euler(0f, lookAngle, 0f) * forward;
		if (Physics.Raycast(rayOrigin, rayDirection, out raycastHit, lookDistance, this.k_wallLayerMask))
		{
			wallDistance = raycastHit.distance;
			if (minHitNormal > 0f)
			{
				Vector3 hitNormal = new Vector3(raycastHit.normal.x, 0f, raycastHit.normal.z);
				hitNormal = hitNormal.normalized;
				float normalDot = Vector3.Dot(hitNormal, rayDirection);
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
			this.TurnTowardHeadingWithAcceleration(Vector3.forward, this.m_upfieldAngularAccelleration);
		}
	}

	private void UpdateReturning()
	{
		if (MonoSingleton<GameController>.Instance.IsDuckReturnPhase)
		{
			this.TurnTowardHeadingWithAcceleration(Vector3.back, this.m_downfieldAngularAccelleration);
			this.DAnimator.UpdateReturing();
		}
	}

	private void TurnTowardHeadingWithAcceleration(Vector3 targetHeading, float angularAcceleration)
	{
		Vector3 heading = base.transform.rotation * Vector3.forward;
		float deltaAngle = GameHelpers.AngleSigned(heading, targetHeading, Vector3.up);
		// Inside a 30-degree cone around the target heading no steering is applied.
		if (Mathf.Abs(deltaAngle) > this.m_headingAngleRange)
		{
			this.TurnTowardAngleRelative(deltaAngle, angularAcceleration);
		}
	}

	private void ResetMovingBox()
	{
		this.m_keepMovingBox = new Bounds(base.transform.position, this.k_keepMovingBoxSize);
		this.m_keepMovingTimer = Duck.k_keepMovingTime;
	}

	private void UpdateKeepDuckMoving()
	{
		// The duck must leave a 0.5 by 3 by 0.5 box around its last reset point within 0.3 s, or
		// it is judged stuck and starts a U-turn.
		if (!this.m_keepMovingBox.Contains(base.transform.position))
		{
			this.ResetMovingBox();
		}
		else
		{
			this.m_keepMovingTimer -= Time.fixedDeltaTime;
			if (this.m_keepMovingTimer <= 0f)
			{
				this.OnStartUTurn();
			}
		}
	}

	private void ResetWatchDog()
	{
		this.m_watchDogTimer = this.m_watchDogTime;
	}

	private void UpdateWatchdog()
	{
		this.m_watchDogTimer -= Time.fixedDeltaTime;
		if (this.m_watchDogTimer <= 0f)
		{
			// Called every tick while expired, until something resets the watchdog or changes
			// state.
			MonoSingleton<GameController>.Instance.HandleADuckReturn(this, false);
		}
	}

	private void UpdateSlideMovement()
	{
		base.rigidbody.constraints = RigidbodyConstraints.None;
	}

	private void UpdateAirMovement()
	{
		base.rigidbody.constraints = RigidbodyConstraints.FreezeRotationY;
	}

	private void SetAngularDrag(float newDrag)
	{
		base.rigidbody.angularDrag = newDrag;
	}

	private void ApplyAngularAccelleration(float accel)
	{
		Vector3 angularVelocity = base.rigidbody.angularVelocity;
		angularVelocity.y += accel;
		base.rigidbody.angularVelocity = angularVelocity;
	}

	private void SetDrag(float newDrag)
	{
		base.rigidbody.drag = newDrag;
	}

	private float SubStatePortion(float stateTimer, float startTime, float endTime)
	{
		// Maps stateTimer linearly from [startTime, endTime] to [0, 1] and clamps it. For example,
		// 1.25 within 0.75 to 1.75 gives 0.5. startTime must differ from endTime.
		return Mathf.Clamp((stateTimer - startTime) / (endTime - startTime), 0f, 1f);
	}

	private void ApplyGravity()
	{
		// Gravity is added by hand as an impulse; in water it acts below the centre, giving a keel
		// that rights the duck.
		Vector3 impulse = Physics.gravity * Time.fixedDeltaTime;
		this.AddForceAtDuckPart(impulse, Duck.DuckPart.KEEL);
	}

	public void PickUpJellyBean()
	{
	}

	public void ApplyThrust(float amount)
	{
		// A flying duck takes no thrust. Negative thrust pushes at the tail and positive at the
		// head, always in the horizontal plane.
		if (this.m_stateMachine.CurrentState != this.UpdateFlying)
		{
			Vector3 heading = base.transform.rotation * Vector3.forward;
			Duck.DuckPart duckpart = (amount < 0f) ? Duck.DuckPart.TAIL : Duck.DuckPart.HEAD;
			heading.y = 0f;
			this.AddForceAtDuckPart(heading.normalized * amount, duckpart);
		}
	}

	private void UpdateDuckEngine(float percentageThrust)
	{
		this.m_engineThrust = 0f;
		// Nitro pickups fill the tank for one tick only, capped at 1.2. Each tick the tank burns
		// and blends thrust toward high speed. A tank at 1 or more gives full high-speed thrust;
		// at 0.5 it gives 1.125.
		if (this.m_nitroLoadRate > 0f)
		{
			this.m_nitroTank = Mathf.Min(this.m_nitroTank + this.m_nitroLoadRate * Time.fixedDeltaTime, this.m_nitroTankSize);
			this.m_nitroLoadRate = 0f;
		}
		if (this.m_nitroTank > 0f)
		{
			this.m_nitroTank -= this.m_nitroBurnRate * Time.fixedDeltaTime;
			float t = Mathf.Min(this.m_nitroTank / this.m_nitroFullThrustSize, 1f);
			this.m_engineThrust = Mathf.Lerp(this.m_lowSpeedThrust, this.m_highSpeedThrust, t);
		}
		else
		{
			this.m_engineThrust = this.m_lowSpeedThrust;
		}
		this.m_engineThrust *= percentageThrust;
		this.ApplyThrust(this.m_engineThrust);
	}

	public void AddForceAtPosition(Vector3 impulse, Vector3 position)
	{
		base.rigidbody.AddForceAtPosition(impulse, position, ForceMode.Impulse);
	}

	public void AddForceAtDuckPart(Vector3 impulse, Duck.DuckPart duckpart)
	{
		Vector3 position = base.transform.position;
		switch (duckpart)
		{
		case Duck.DuckPart.HEAD:
			position = this.m_frontBuoy.transform.position;
			break;
		case Duck.DuckPart.TAIL:
			position = this.m_rearBuoy.transform.position;
			break;
		case Duck.DuckPart.KEEL:
		{
			// The keel offset applies only in water, so gravity in the air acts at the origin and
			// does not tip the duck.
			float keelOffset = (!this.IsInWater) ? 0f : this.m_keelLength;
			position += base.transform.rotation * Vector3.down * keelOffset;
			break;
		}
		}
		this.AddForceAtPosition(impulse, position);
	}

	public void TurnTowardAngleRelative(float deltaAngle, float angularAccelleration)
	{
		// Deltas within 2 degrees are treated as on target, so the duck does not jitter.
		if (Mathf.Abs(deltaAngle) > Duck.k_turningAccuracy)
		{
			Vector3 angularVelocity = base.rigidbody.angularVelocity;
			if (deltaAngle >= 0f)
			{
				angularVelocity.y += angularAccelleration;
			}
			else
			{
				angularVelocity.y -= angularAccelleration;
			}
			base.rigidbody.angularVelocity = angularVelocity;
		}
	}

	public bool PhysicsEnabled
	{
		get
		{
			return this.m_stateMachine.CurrentState != this.UpdateIdle;
		}
		set
		{
			// Setting true does nothing; physics resumes only through another state change.
			if (!value)
			{
				this.m_stateMachine.SetState(this.UpdateIdle);
			}
		}
	}

	public bool IsSlaved
	{
		get
		{
			SimpleStateMachine.StateUpdateHandler currentState = this.m_stateMachine.CurrentState;
			return currentState == this.UpdateNesting1 || currentState == this.UpdateNesting2 || currentState == this.UpdateLaunching || currentState == this.UpdatePreLaunching;
		}
	}

	public void GiveNitro(float nitroLoadRate)
	{
		this.m_nitroLoadRate = nitroLoadRate;
	}

	/// <summary>
	/// Unparenting on leaving the launch trigger is what moves UpdateLaunching on to flying.
	/// </summary>
	private void OnTriggerExit(Collider other)
	{
		if (this.m_stateMachine.CurrentState == this.UpdateLaunching && other.CompareTag("Launch_Trigger"))
		{
			base.transform.parent = null;
		}
	}

	private void OnTriggerStay(Collider other)
	{
		if (other.CompareTag("WaterSurface"))
		{
			this.IsInWater = true;
		}
	}

	private void OnCollisionStay(Collision collision)
	{
		if (collision.collider.CompareTag("Slide"))
		{
			this.IsOnSlide = true;
		}
	}

	public void OnResetSkin()
	{
		this.DAnimator.ResetAnimator();
	}

	public DuckInventory Inventory
	{
		get
		{
			if (this.m_duckInventory == null)
			{
				this.m_duckInventory = base.GetComponent<DuckInventory>();
			}
			return this.m_duckInventory;
		}
	}

	public DuckSounds Sounds
	{
		get
		{
			if (this.m_duckSounds == null)
			{
				this.m_duckSounds = base.GetComponent<DuckSounds>();
			}
			return this.m_duckSounds;
		}
	}

	public DuckVfx VFX
	{
		get
		{
			if (this.m_duckVfx == null)
			{
				this.m_duckVfx = base.GetComponentInChildren<DuckVfx>();
			}
			return this.m_duckVfx;
		}
	}

	private DuckAnimator DAnimator
	{
		get
		{
			if (this.m_duckAnimator == null)
			{
				this.m_duckAnimator = base.GetComponent<DuckAnimator>();
			}
			return this.m_duckAnimator;
		}
	}

	public DuckPhotoHolder DuckPhoto
	{
		get
		{
			if (this.m_duckPhoto == null)
			{
				this.m_duckPhoto = this.GetChildWithName<DuckPhotoHolder>("duck_photo");
			}
			return this.m_duckPhoto;
		}
	}

	private T GetChildWithName<T>(string name) where T : Component
	{
		T result = null;
		Transform transform = base.transform.FindChild(name);
		if (transform)
		{
			result = transform.GetComponent<T>();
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

	private float m_watchDogTimer;

	private const float k_lookDistance1 = 2f;

	private const float k_lookDistance2 = 4f;

	private const float k_lookAngle = 45f;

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

	private LayerMask k_wallLayerMask = 512;

	public enum DuckPart
	{
		DEFAULT,
		HEAD,
		TAIL,
		KEEL
	}
}
