/*
 * Runs the loot chest dialog as a timed sequence driven by a simple state machine advanced from
 * Update in unscaled real time. On entry it fills the loot list if it has no real items. It then
 * reveals the chests closed one by one, then open one by one, and finally enables the buttons. A
 * spin costs one token, calls GatchaMachine, shows the chests closed and spinning, waits until
 * none report spinning, pauses, and reveals them open again. Chest objects are found by name under
 * m_lootChestRoot, or spawned and positioned the first time an index is used.
 */
using UnityEngine;
using System.Collections.Generic;
using Pinball;

public class UIDialogLootSeeder : UIDialogBase
{
    /// <summary>
    /// These delays are seconds of real time, measured as time spent in the current state.
    /// </summary>
    private const float k_delayBeforeShowingBoxes = 1f;
    private const float k_delayBetweenLootPieces = 0.33f;
    private const float k_delayAfterSpin = 0.5f;

    public Transform m_lootChestRoot;
    public UILootChestNode m_lootChestPrefab;
    public float m_lootChestPanelWidth;
    public UILabel m_totalTokenLabel;

    private Utility.SimpleStateMachine m_stateMachine;
    private float m_lastTime;
    private int m_lootBoxShowCount;
    /// <summary>
    /// The state to return to after UpdateWaitForNextLootBox finishes its delay.
    /// </summary>
    private Utility.SimpleStateMachine.StateUpdateHandler m_savedState;

    public override void OnEnter(EventArguments args)
    {
        base.OnEnter(args);

        // The loot is reinitialized only when the list is null or holds nothing but EEmpty.
        if(LootListIsEmpty() == true)
        {
            MonoSingleton<GameController>.Instance.ChapterController.ClearAndInitLoot();
        }

        ShowTotalPlayerTokens();

        m_stateMachine = new Utility.SimpleStateMachine(null);
        m_stateMachine.SetState(UpdateStartShowingClosedLootBoxes);
        // Seeding m_lastTime keeps the first delta passed to the state machine near zero.
        m_lastTime = Time.realtimeSinceStartup;
        SetButtonState(false);
    }

    public override void OnExit(EventArguments args)
    {
        base.OnExit(args);
    }

    public override void OnDialogButtonPressed(EventArguments args)
    {
        base.OnDialogButtonPressed(args);
    }

    public void OnSpinPressed()
    {
        // The token is spent before the state changes. With zero tokens the press does nothing.
        if (Singleton<SaveLoadManager>.Instance.CurrentProfile.m_tokenCount > 0)
        {
            Singleton<SaveLoadManager>.Instance.CurrentProfile.m_tokenCount--;
            m_stateMachine.SetState(UpdateStartSpin);
            ShowTotalPlayerTokens();
            SetButtonState(false);
            // Spins are recorded under group 0, the only group the telemetry records hold.
            MonoSingleton<TelemetryManager>.Instance.OnTriggerTrip(TelemetryManager.TriggerTypes.USED_TOKEN_TO_SPIN, string.Empty, 0);
        }
    }

    public void OnStartPressed()
    {
        MonoSingleton<UIDialogController>.Instance.OnDialogExit(new EventArguments());
        MonoSingleton<InputStateController>.Instance.SwitchState("InputStateGame");
        SetButtonState(false);

        // Each chest is reset to its closed look as the dialog exits.
        for (int i = 0; i < GetBoxCount(); ++i)
        {
            ShowLootBox(i, false);
        }
    }

    void Update()
    {
        if(m_stateMachine != null)
        {
            // realtimeSinceStartup is not affected by Time.timeScale, so the sequence runs even
            // while game time is paused.
            m_stateMachine.Update(Time.realtimeSinceStartup - m_lastTime);
            m_lastTime = Time.realtimeSinceStartup;
        }
    }

    void UpdateStartShowingClosedLootBoxes(float stateTime)
    {
        // Waits 1 second after entry before the first chest appears.
        if(stateTime >= k_delayBeforeShowingBoxes)
        {
            m_lootBoxShowCount = 0;
            m_stateMachine.SetState(UpdateShowClosedLootBoxes);
        }
    }

    void UpdateShowClosedLootBoxes(float stateTime)
    {
        // Acts only when stateTime is exactly zero. Each pass shows one chest and then hands off
        // to the wait state, which returns here with the next index.
        if (stateTime == 0.0f)
        {
            List<LootDefine.LootID> loots = MonoSingleton<GameController>.Instance.ChapterController.ActualLoots;
            // With 3 loots, chests 0, 1 and 2 appear about 0.33 s apart, and then the open pass
            // begins.
            if (m_lootBoxShowCount < loots.Count)
            {
                ShowBoxAndWait(false);
            }
            else
            {
                m_stateMachine.SetState(UpdateStartShowingOpenLootBoxes);
            }
        }
    }

    void UpdateStartShowingOpenLootBoxes(float stateTime)
    {
        // Resets the index and switches on the first update, so the open reveal starts again from
        // chest 0.
        m_lootBoxShowCount = 0;
        m_stateMachine.SetState(UpdateShowOpenLootBoxes);
    }

    void UpdateShowOpenLootBoxes(float stateTime)
    {
        if (stateTime == 0.0f)
        {
            List<LootDefine.LootID> loots = MonoSingleton<GameController>.Instance.ChapterController.ActualLoots;
            if (m_lootBoxShowCount < loots.Count)
            {
                ShowBoxAndWait(true);
            }
            else
            {
                // A null state stops the sequence until a spin sets a new state.
                m_stateMachine.SetState(null);
                SetButtonState(true);
            }
        }
    }

    void UpdateStartSpin(float stateTime)
    {
        m_lootBoxShowCount = 0;
        m_stateMachine.SetState(UpdateSpin1);
        // GatchaMachine runs before any chest is shown, so the reveal below reads ActualLoots
        // after this call.
        MonoSingleton<GameController>.Instance.ChapterController.GatchaMachine();
        SetButtonState(false);
    }

    void UpdateSpin1(float stateTime)
    {
        if (stateTime == 0.0f)
        {
            if (m_lootBoxShowCount < GetBoxCount())
            {
                ShowBoxAndWait(false);
                // Each chest is shown closed and then set spinning with its loot ID, one per wait
                // cycle.
                StartLootBoxSpinning(m_lootBoxShowCount);
            }
            else
            {
                // Resets the index before the check for spinning chests.
                m_lootBoxShowCount = 0;
                m_stateMachine.SetState(UpdateSpin2);
            }
        }
    }

    void UpdateSpin2(float stateTime)
    {
        // isStillSpinning becomes true as soon as any chest reports IsSpinning. The state advances
        // only when none do, then waits k_delayAfterSpin before reopening.
        bool isStillSpinning = false;
        for (int i = 0; i < GetBoxCount(); i++) 
        {
            UILootChestNode chest = GetLootBoxWithIndex(i);
            if(chest.IsSpinning == true)
            {
                isStillSpinning = true;
                break;
            }
        }

        if (isStillSpinning == false)
        {
            m_stateMachine.SetState(UpdateSpin3);
        }
    }
    void UpdateSpin3(float stateTime)
    {
        // Waits 0.5 s after the last chest stops before revealing them open.
        if(stateTime >= k_delayAfterSpin)
        {
            m_stateMachine.SetState(UpdateStartShowingOpenLootBoxes);
        }
    }

    void ShowBoxAndWait(bool isOpen)
    {
        ShowLootBox(m_lootBoxShowCount, isOpen);
        // This captures the calling state, since SetState has not yet been called, so the wait
        // returns to it.
        m_savedState = m_stateMachine.CurrentState;
        m_stateMachine.SetState(UpdateWaitForNextLootBox);
    }

    void UpdateWaitForNextLootBox(float stateTime)
    {
        if (stateTime >= k_delayBetweenLootPieces)
        {
            // The index advances only after the delay, so the resumed state sees the next chest.
            m_lootBoxShowCount++;
            m_stateMachine.SetState(m_savedState);
        }
    }

    void ShowLootBox(int lootBoxIndex, bool isOpen)
    {
        UILootChestNode chest = GetLootBoxWithIndex(lootBoxIndex);
        List<LootDefine.LootID> loots = MonoSingleton<GameController>.Instance.ChapterController.ActualLoots;
        // The index must be below ActualLoots.Count. The sound matches the open or closed look.
        chest.ShowLootChest(isOpen, loots[lootBoxIndex]);
        MonoSingleton<UIHudController>.Instance.PlaySound(isOpen ? SoundDictionary.ClipType.UI_GATCHA_OPEN_CHEST : SoundDictionary.ClipType.UI_GATCHA_CLOSE_CHEST);
    }

    void StartLootBoxSpinning(int lootBoxIndex)
    {
        UILootChestNode chest = GetLootBoxWithIndex(lootBoxIndex);
        List<LootDefine.LootID> loots = MonoSingleton<GameController>.Instance.ChapterController.ActualLoots;
        chest.StartSpinningWithLootID(loots[lootBoxIndex]);
    }

    /// <summary>
    /// Chests are reused by the name loot_chest_N. A missing one is spawned, parented to the root,
    /// and placed once at creation.
    /// </summary>
    UILootChestNode GetLootBoxWithIndex(int lootBoxIndex)
    {
        UILootChestNode rValue;

        Transform chestTransform = Utility.GameHelpers.GetChildTransformWithName(m_lootChestRoot, LootChestNameWithIndex(lootBoxIndex));
        if (chestTransform == null)
        {
            GameObject prefabInstance = ObjectCacheManager.Spawn<GameObject>(m_lootChestPrefab.gameObject, this.transform.position, Quaternion.identity);

            rValue = prefabInstance.GetComponent<UILootChestNode>();
            rValue.transform.parent = m_lootChestRoot;
            rValue.transform.localPosition = GetBoxPosition(lootBoxIndex);
            rValue.transform.localScale = Vector3.one;
            prefabInstance.name = LootChestNameWithIndex(lootBoxIndex);
        }
        else
        {
            rValue = chestTransform.gameObject.GetComponent<UILootChestNode>();
        }

        return rValue;
    }

    Vector3 GetBoxPosition(int lootBoxIndex)
    {
        List<LootDefine.LootID> loots = MonoSingleton<GameController>.Instance.ChapterController.ActualLoots;

        Vector3 rValue = Vector3.zero;
        // With a 900-wide panel and 3 loots, spacing is 300, so the chests sit at x = 150, 450 and
        // 750.
        float spacing = m_lootChestPanelWidth / (float)loots.Count;
        rValue.x += (spacing / 2) + (spacing * lootBoxIndex);

        return rValue;
    }

    int GetBoxCount()
    {
        List<LootDefine.LootID> loots = MonoSingleton<GameController>.Instance.ChapterController.ActualLoots;
        return loots.Count;
    }

    string LootChestNameWithIndex(int index)
    {
        return string.Format("loot_chest_{0}", index);
    }

    void ShowTotalPlayerTokens()
    {
        // For example, 5 tokens displays as "x5".
        m_totalTokenLabel.text = string.Format("x{0}", Singleton<SaveLoadManager>.Instance.CurrentProfile.m_tokenCount);
    }

    bool LootListIsEmpty()
    {
        bool rValue = true;
        List<LootDefine.LootID> actualLoots = MonoSingleton<GameController>.Instance.ChapterController.ActualLoots;
        if (actualLoots != null)
        {
            // Looks for the first entry that is not EEmpty. The list counts as empty when that
            // result equals EEmpty.
            rValue = (actualLoots.Find((LootDefine.LootID r) => { return r != LootDefine.LootID.EEmpty; }) == LootDefine.LootID.EEmpty);
        }
        return rValue;
    }

    void SetButtonState(bool isEnabled)
    {
        if(isEnabled == false)
        {
            GetButtonWithName("btn_spin").SetEnabled(false);
            GetButtonWithName("btn_start").SetEnabled(false);
        }
        else
        {
            // With tokens left, Spin is enabled and Start only if there is real loot. With none,
            // Spin is disabled and Start is always enabled.
            if (Singleton<SaveLoadManager>.Instance.CurrentProfile.m_tokenCount > 0)
            {
                GetButtonWithName("btn_spin").SetEnabled(true);
                GetButtonWithName("btn_start").SetEnabled(!LootListIsEmpty());
                // A default focus is chosen only when none exists yet.
                if (m_currentFocusButton == null)
                {
                    m_currentFocusButton = GetButtonWithName("btn_spin");
                }
            }
            else
            {
                GetButtonWithName("btn_spin").SetEnabled(false);
                GetButtonWithName("btn_start").SetEnabled(true);
                if(m_currentFocusButton == null)
                {
                    m_currentFocusButton = GetButtonWithName("btn_start");
                }
            }

            // reset button selectopn
            if(m_currentFocusButton.IsEnabled == false)
            {
                ButtonArguments eventArgs = new ButtonArguments();
                eventArgs.m_buttonName = "Left";
                OnDialogButtonPressed(eventArgs);
            }

            // Highlights whichever button holds focus after any reset above.
            m_currentFocusButton.SwitchState(true);
        }
    }
}
