/*
 * Catches ducks that touch any of its child trigger colliders. It takes each duck from the
 * playfield, freezes it and scores it, then after a 0.25 s hold passes it to
 * GameController.HandleADuckCatch. The score depends on how many catches came before it, counted
 * separately during and before the duck-return phase until Reset clears both counts. Every physics
 * step it also reports its transform to the launcher and takes its tilt from the launcher's wave
 * makers.
 */
using UnityEngine;

public class Catcher : Pinball.DuckKeeperBase
{

    private const float k_duckKeepTime = 0.25f;  // Time in which the duck is frozen.
    private float m_duckKeepTimer;

    private int m_preReturnCatchCount;
    private int m_returnCatchCount;

    protected override void Awake()
    {
        base.Awake();

        // A zero result from the helper that routes child trigger entries to OnTriggerEnter is
        // logged as an error.
        if (ChildCollider.AttachChildEnterDelegate(transform, OnTriggerEnter) == 0)
        {
            DebugExt.Error("Duck catcher failed to attach any child colliders. It should have at least 1");
        }
    }

    void Update()
    {
        if (this.GetDucks().Count > 0)
        {
            // The timer counts down only while a duck is held. It is set only on a catch, so once
            // it runs out it stays at or below zero, and any further held duck is handed on in the
            // next frame.
            m_duckKeepTimer -= Time.deltaTime;
            if (m_duckKeepTimer <= 0.0f)
            {
                // GiveADuck(null) removes the head duck and unparents it before the game
                // controller takes it.
                Duck duck = GiveADuck(null);
                this.GameControllerInstance.HandleADuckCatch(duck);
            }
        }
    }

    void FixedUpdate()
    {
        LauncherInstance.SetCatcherPosition(transform);
        UpdateRotation();
    }

    public void Reset()
    {
        m_preReturnCatchCount = 0;
        m_returnCatchCount = 0;
    }

    void OnTriggerEnter(Collider collider)
    {
        // Grab the duck when it collides with the catcher. Start the timer; when
        // it runs out, toss the duck into the brace. Freeze the duck in place
        // until then.

        if (collider.tag == "Duck")
        {
            Duck duck = collider.gameObject.GetComponent<Duck>();

            // Only a duck the playfield still holds is caught, so a duck that enters again after
            // being taken is ignored.
            if (PlayfieldInstance.GiveADuck(duck, null))
            {
                TakeADuck(duck);
                FreezeDuck(duck);
                // Each catch restarts the full hold time.
                m_duckKeepTimer = k_duckKeepTime;
                ApplyCatchScore(duck);
                PlaySound(Pinball.SoundDictionary.ClipType.CATCHER_CATCHES_1);
                 duck.VFX.StartVFXOfType(DuckVfx.DuckVFXType.CATCHING);
                MonoSingleton<TelemetryManager>.Instance.OnTriggerTrip(TelemetryManager.TriggerTypes.CATCH, string.Empty, 0);
            }
        }
    }

    void ApplyCatchScore(Duck duck)
    {
        DuckCatchDefine.DuckCatchInfo info;
        if (MonoSingleton<Pinball.GameController>.Instance.IsDuckReturnPhase)
        {
            // The count goes up before the lookup, so the first catch in a phase asks for entry 1.
            m_returnCatchCount++;
            info = Singleton<EntityDefine>.Instance.m_duckCatchDefine.GetDuckCatchInfo(true, m_returnCatchCount);
        }
        else
        {
            m_preReturnCatchCount++;
            info = Singleton<EntityDefine>.Instance.m_duckCatchDefine.GetDuckCatchInfo(false, m_preReturnCatchCount);
        }
        // The product is truncated: a base score of 75 with a loot multiplier of 1.5 gives 112.
        int scoreToAdd = (int)(info.m_score * duck.Inventory.GetScoreMultiplierFromLoot());
        MonoSingleton<UIFlyingNodeController>.Instance.AddDuckBonus(scoreToAdd, this.transform, UIFlyingNode.Type.BUBBLE);
    }

    void UpdateRotation()
    {
        // Pitch wave size becomes rotation about X and roll wave size about Z, in degrees; Y stays
        // at zero.
        transform.rotation = Quaternion.Euler(LauncherInstance.PitchWaveMaker.GetWaveSize(), 0.0f, LauncherInstance.RollWaveMaker.GetWaveSize());
    }

}
