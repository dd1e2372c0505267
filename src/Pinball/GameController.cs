using UnityEngine;
using System;

using Utility;

namespace Pinball {
  [RequireComponent(typeof(TierController))]
  public class GameController : MonoSingleton<GameController> {
    public enum MusicChannel {
      MAIN,
      BONUS,
      COUNT
    }

    private const float k_preDuckBonusDelay1 = 2f;
    private const float k_preDuckBonusDelay2 = 1f;

    public Launcher m_launcher;
    public Catcher m_catcher;
    public Brace m_brace;
    public Playfield m_playfield;
    public DuckReturn m_return;
    public GameObject m_tiers;

    private int m_flagCount;   // starts at 0 and caputures updates
    private int m_tutorialIndex;

    // the total number of flags removed from the current tier by
    // duck activation.
    private int m_bonusCounter;  // Incremented by the number of ducks that pop out of the catcher at once.

    // The controller containing the current tier.
    private TierController m_tierController;

    // The global multiplier for scoring opportunities
    private int m_scoreMultiplier;  // A score multiplier that can be used in tasks.

    private int m_totalFlagCount;  // Total number of flags that have been triggered

    //
    // Score related parameters
    //
    private int m_gameScore;   // game score

    private int m_extraDuckScore;   //!< The score available from the extra ducks.

    //
    // Game State Machine Items
    //
    private SimpleStateMachine m_stateMachine; //!< Game's main state machine.

    //
    // Audio Management Items
    //
    private AttachedAudioSource[] m_attachedAudioSources;   //!< An audio source for the music of the chapter.

    protected override void Awake() {
      m_stateMachine = new SimpleStateMachine("Game Controller");

      // handle the audio stuff
      InitAudioSources();

      m_tierController = gameObject.GetComponent<TierController>();
      if (ApplicationManager.Instance.PreviousSceneName == null) {
        // This is the first load of the game, set things up for
        // a manual start
        m_tierController.SetUp(m_tiers, null);
        Singleton<SaveLoadManager>.Instance.InitSaveData ();
      }
      else {
        // Set up for the selected chapter.
        string chapterName = Singleton<EntityDefine>.Instance.GetChapterByIndex(Singleton<ApplicationManager>.Instance.ChapterID).TransformName;
        m_tierController.SetUp(m_tiers, chapterName);
      }
    }

    public void Start() {
      if( GameObject.Find("BasicHTTPClientInterface") != null ){
        BasicHTTPClientInterface.StartNewSession();
      }

      // Play some music
      GetAudioSourceForChannel(MusicChannel.MAIN).Play(SoundDictionary.ClipType.MAIN_THEME_MUSIC);

      // And get started
      SetGameStateHandler(UpdateChapterStart);
    }


    public bool HasAnotherChapter()
    {
      return false;
    }

    private bool StartTheNextChapter() {
      // stillGoing is always true here, so the profile is always updated and saved before the next
      // chapter starts.
      bool stillGoing = true;
		
      if (stillGoing) {
        // The profile's current chapter is set from ChapterNumber before
        // ApplicationManager.StartNextChapter runs, so the save records that chapter.
        Singleton<SaveLoadManager>.Instance.CurrentProfile.m_currentChapterID = Singleton<EntityDefine>.Instance.GetChapterByIndex(ChapterNumber).ChapterID;
        Singleton<SaveLoadManager>.Instance.CurrentProfile.FetchDuckInfo();          
        Singleton<SaveLoadManager>.Instance.Save();
      }
		
      MonoSingleton<TelemetryManager>.Instance.OnEndOfTier();
      ApplicationManager.Instance.StartNextChapter();

      return stillGoing;
    }

    // handles replaying the current chapter
    public bool ReplayCurrentChapter() {
      bool replayStarted = true;

      // start replaying the current chapter
      SetGameStateHandler(UpdateChapterReplay1);
      return replayStarted;
    }

    public bool ReturnToMainMenu() {
      // Telemetry and the save run only if ApplicationManager accepted the return to the main
      // menu.
      bool okay = ApplicationManager.Instance.ReturnToMainMenu();

      if (okay) {
        MonoSingleton<TelemetryManager>.Instance.OnEndOfTier();
        
        Singleton<SaveLoadManager>.Instance.CurrentProfile.FetchDuckInfo();          
        Singleton<SaveLoadManager>.Instance.Save();
      }
      return okay;
    }

    // this is used to end bonus rounds
    public bool ForceEndOfTier() {
      // Moves all ducks to the brace and ends the tier objects before jumping to the payoff state.
      // That state sends a timed tier straight to unloading.
      RemoveGameplay();
      SetGameStateHandler(UpdateTierEnd4a);
      return true;
    }

    void Update() {
      m_stateMachine.Update(Time.deltaTime);
    }

    private void UpdateChapterStart(float stateTime) {
      if (stateTime == 0f) {
        ResetChapter();
        MonoSingleton<UIHudController>.Instance.ShowMessage(Singleton<EntityDefine>.Instance.GetChapterByIndex(ChapterNumber).ChapterName, false);
        
        // tap controls duck return
        MonoSingleton<InputStateController>.Instance.SwitchState("InputStateGame");
      }
      else if (MonoSingleton<UIDialogController>.Instance.NoDialogsOnScreen()) {
        // always launch the machine ... it decides whether to actually do anything
        // the machine decides if it has ducks for display, etc.
          
        bool skipGashMachine = (!MonoSingleton<Globals>.Instance.m_showGatchaMachine || !ChapterController.m_showLootSeederAtStart);
        
        if( skipGashMachine ) {
          ChapterController.GatchaMachine();
          SetGameStateHandler(UpdatePurchaseTier);
        }
        else {
          SetGameStateHandler(UpdateLootSeeder);
        }
      }
    }

    private void UpdateLootSeeder(float stateTime) {
      if (stateTime == 0f) {
        
        MonoSingleton<TelemetryManager>.Instance.OnEndOfTier();
        
        MonoSingleton<TelemetryManager>.Instance.OnStartOfTier(m_tierController.ChapterNumber, -1);
        
        // Handled here so that state machine's abusers get ducks too
        if( Singleton<SaveLoadManager>.Instance.CurrentProfile.m_tokenCount == 0 ) {
          Singleton<SaveLoadManager>.Instance.CurrentProfile.m_tokenCount = 1;
        }
        
        MonoSingleton<UIDialogController>.Instance.ShowMessageDialog(UIDialogController.DialogType.LOOT_SEEDER, new EventArguments());
      }
      else if (MonoSingleton<UIDialogController>.Instance.NoDialogsOnScreen()) {
        SetGameStateHandler(UpdatePurchaseTier);
      }
    }
	
    private void UpdatePurchaseTier(float stateTime) {
      if (MonoSingleton<UIDialogController>.Instance.NoDialogsOnScreen()) {
        // A free tier costs 0 tokens and any other tier costs 1. Owning the tier's entitlement
        // also brings the cost to 0, so a tier paid for once is never charged again on replay.
        int tokenCost = (m_tierController.CurrentTier.m_tierIsFree) ? 0 : 1;

        // always free if the user already has the tier
        if (Singleton<SaveLoadManager>.Instance.CurrentProfile.PlayerEntitlements.GetEntitlementForTier(m_tierController.CurrentTier.name)) {
          tokenCost = 0;
        }
			
        // Handle tokens
        if (tokenCost > 0) {
          if (Singleton<SaveLoadManager>.Instance.CurrentProfile.m_tokenCount < tokenCost) {
            SetGameStateHandler(UpdateOutOfTokens);
          }
          else {
            // Tokens are taken, the entitlement is granted and the profile is saved in one pass. A
            // saved profile therefore never shows the tokens spent without the tier owned.
            Singleton<SaveLoadManager>.Instance.CurrentProfile.m_tokenCount -= tokenCost;
            Singleton<SaveLoadManager>.Instance.CurrentProfile.PlayerEntitlements.AddTierEntitlement(m_tierController.CurrentTier.name);
            Singleton<SaveLoadManager>.Instance.Save();

            SetGameStateHandler(UpdateTierStart1);
          }
        }
        else {
          SetGameStateHandler(UpdateTierStart1);
        }
      }
    }

    private void UpdateOutOfTokens(float stateTime) {
      // Shows the token dialog once. When it closes, play falls back to the previous tier instead
      // of the locked one.
      if (stateTime == 0) {
        MonoSingleton<UIDialogController>.Instance.ShowMessageDialog(UIDialogController.DialogType.TOKEN_NEEDED, new EventArguments());
      }
      else if (MonoSingleton<UIDialogController>.Instance.NoDialogsOnScreen()) {
        // Replay the previous tier
        m_tierController.ReplayPreviousTier();
        SetGameStateHandler(UpdateTierStart1);
      }
    }

    private void UpdateTierStart1(float stateTime) {
      if (stateTime == 0f) {
        // Flags, multiplier and bonus counter are reset per tier. Setting BonusCounter to 0 also
        // hides its HUD counter.
        FlagCount = 0;
        ScoreMultiplier = 0;
        BonusCounter = 0;

        // Any time-based actions to take
        m_tierController.StartTier();

        // Immediately start timer if ducks are supposed to be there
        if (IsTimedTier) {
          // TierTimer is set here and again inside SetTierTimer. Both use the same tier time, so
          // the panel ends up with that value either way.
          TierTimer = m_tierController.CurrentTier.m_tierTime;
          MonoSingleton<UIHudController>.Instance.SetTimerActive(true);
          SetTierTimer();
        }
        else {
          HideTierTimer();
        }

        // Update launcher as needed
        m_launcher.SetMovementScale(m_tierController.CurrentTier.m_launcherWidthScale);
        m_catcher.Reset();

        // signals
        MonoSingleton<UIHudController>.Instance.ShowMessage(Singleton<EntityDefine>.Instance.GetTierNameFromNumber(m_tierController.TierNumber + 1), false);
        MonoSingleton<UIHudController>.Instance.PlaySound(SoundDictionary.ClipType.UI_START_OF_TIER);
        MonoSingleton<TelemetryManager>.Instance.OnEndOfTier();
        MonoSingleton<TelemetryManager>.Instance.OnStartOfTier(m_tierController.ChapterNumber, m_tierController.TierNumber + 1);
      }
      
      // This check also runs on the entry frame, so the state may advance in the same frame the
      // tier starts activating if activation finishes at once.
      if (!m_tierController.IsActivating) {
        SetGameStateHandler(UpdateTierStart2);
      }
    }
		
    private void UpdateTierStart2(float stateTime) {
      if (stateTime == 0f) {
        // Pop in the flags
        m_tierController.ShowFlags();          
        m_tierController.ShowStagedObjects();
      }
			
      if (!m_tierController.IsTransitioning) {
        SetGameStateHandler(UpdateTierStart3);
      }
    }

    private void UpdateTierStart3(float stateTime) {
      if (stateTime == 0f) {
        m_tierController.ShowStaticObjects();
      }
      
      if (!m_tierController.IsTransitioning) {
        SetGameStateHandler(UpdatePrePlayTutorials);
      }
    }

    private void UpdatePrePlayTutorials(float stateTime) {
      if (stateTime == 0f) {
        // m_tutorialIndex is shared by all three dialog sequences. Each sequence resets it on
        // entry, and one dialog is shown per frame with none on screen.
        m_tutorialIndex = 0;
      }

      if (MonoSingleton<UIDialogController>.Instance.NoDialogsOnScreen()) {
        if (m_tutorialIndex < m_tierController.CurrentTier.m_prePlayTutorialDialogs.Count) {
          MonoSingleton<UIDialogController>.Instance.ShowMessageDialog(m_tierController.CurrentTier.m_prePlayTutorialDialogs[m_tutorialIndex], new EventArguments());
          ++m_tutorialIndex;
        }
        else {
          SetGameStateHandler(UpdatePlaying);
        }
      }
    }

    private void UpdatePlaying(float stateTime) {
      // done playing when last flag drops, or clock ticks out
      if (!IsTimedTier) {
        if (FlagCount == 0) {
          SetGameStateHandler(UpdateTierEnd1);
        }
      }
      else {
        if (TierTimer == 0.0f) {
          SetGameStateHandler(UpdateTierEnd1);
        }
      }
    }

    private void UpdateTierEnd1(float stateTime) {
      if (stateTime == 0f) {
        // allow the catcher to dump all the ducks
        m_launcher.ShowTheCatcher();
      }
      
      // done if the playfield is empty
      if (m_playfield.GetAwakeDuckCount() == 0) {
        SetGameStateHandler(UpdateTierEnd2);
      }
    }

    private void UpdateTierEnd2(float stateTime) {
      if (stateTime == 0f) {
        // Unload all the previous tier bits
        m_tierController.EndTierStage1();
      }

      if (!m_tierController.IsTransitioning) {
        // Different behavior for time-limited tiers.
        if (!IsTimedTier) {
          SetGameStateHandler(UpdatePreReturnTutorials);
        }
        else {
          SetGameStateHandler(UpdateTierEnd4a);
        }
      }
    }
    
    private void UpdatePreReturnTutorials(float stateTime) {
      if (stateTime == 0f) {
        m_tutorialIndex = 0;
      }

      if (MonoSingleton<UIDialogController>.Instance.NoDialogsOnScreen()) {
        if (m_tutorialIndex < m_tierController.CurrentTier.m_preReturnTuturialDialogs.Count) {
          MonoSingleton<UIDialogController>.Instance.ShowMessageDialog(m_tierController.CurrentTier.m_preReturnTuturialDialogs[m_tutorialIndex], new EventArguments());
          ++m_tutorialIndex;
        }
        else {
          SetGameStateHandler(UpdateTierEnd3);
        }
      }
    }

    private void UpdateTierEnd3(float stateTime) {
      if (stateTime == 0f) {
        // Pop in the ducks from the ducks return machine
        m_playfield.SetDucksToValhalla();

        // Start ducks returning
        m_tierController.EndTierStage2(true);

        // Play stuff for the duck count.
        PlayOnBonusChannel(SoundDictionary.ClipType.DUCK_RETURN_MUSIC, true);

        MonoSingleton<UIHudController>.Instance.m_duckBonusPanel.Show();
      }
      
      // the tier ends when the ducks are cleared off the playfield.
      if (m_playfield.GetDuckCount() == 0) {
        SetGameStateHandler(UpdateTierEnd4a);
      }
    }

    private void UpdateTierEnd4a(float stateTime) {
      if (stateTime == 0f) {
        // If the tier is timed, then exit early and wait for the lose of ducks.
        if (IsTimedTier) {
          SetGameStateHandler(UpdateTierEnd4c);
        }
      }
      else if (stateTime >= k_preDuckBonusDelay1 && !MonoSingleton<UIHudController>.Instance.m_xpMeter.IsAnimating()) {
        // The ducks have all returned, so we're ready to pay off based on the duck returns
        MonoSingleton<UIHudController>.instance.m_duckBonusPanel.PayOff();
        SetGameStateHandler(UpdateTierEnd4b);
      }
    }

    private void UpdateTierEnd4b(float stateTime) {
      // Both the bonus panel and the XP meter must be idle before the tier unloads.
      if (!MonoSingleton<UIHudController>.Instance.m_duckBonusPanel.IsAnimating()
        && !MonoSingleton<UIHudController>.Instance.m_xpMeter.IsAnimating()){
          SetGameStateHandler(UpdateTierEnd4c);
        }
    }

    private void UpdateTierEnd4c(float stateTime) {
      if (stateTime == 0f) {
        // Begin unloading the tiers
        m_launcher.Hide();
        m_tierController.EndTierStage3();
        GetAudioSourceForChannel(MusicChannel.BONUS).FadeOut();
      }
      
      // wait until the UI has finished paying off the duck meter.
      if (!m_tierController.IsTransitioning) {
        // If another tier awaits, move on
        bool anotherTierIsWaiting = m_tierController.MoveToNextTier();
        
        if (anotherTierIsWaiting) {
          SetGameStateHandler(UpdatePurchaseTier);
        }
        else {
          SetGameStateHandler(UpdateChapterEnd1);
        }
      }
    }

    private void UpdateChapterEnd1(float stateTime) {
      if (stateTime == 0f) {
        m_launcher.Hide();
        Singleton<SaveLoadManager>.Instance.CurrentProfile.CurrentChapter.LastScore = Score;

        PlayOnBonusChannel(SoundDictionary.ClipType.UI_END_OF_CHAPTER, false);

        // Another chapter exists when the level with ID 0 has more chapters than ChapterNumber +
        // 1. For example, with 3 chapters, chapter indices 0 and 1 unlock, while index 2 shows the
        // end-of-level dialog.
        if (Singleton<EntityDefine>.Instance.GetLevelByID (0).ChapterCount > (ChapterNumber + 1)) {
          MonoSingleton<UIDialogController>.Instance.ShowMessageDialog(UIDialogController.DialogType.END_OF_CHAPTER, new EventArguments());
          Singleton<SaveLoadManager>.Instance.CurrentProfile.UnlockChapter(m_tierController.ChapterNumber);          
        } else {
          MonoSingleton<UIDialogController>.Instance.ShowMessageDialog(UIDialogController.DialogType.END_OF_LEVEL, new EventArguments());
        }
      }
      
      if (MonoSingleton<UIDialogController>.Instance.NoDialogsOnScreen()) {
        // Skip to next chapter if nothing needs to be covered
        if (Singleton<SaveLoadManager>.Instance.PurchaseAcceptanceCount == 0) {
          SetGameStateHandler(UpdateChapterEnd2);
        }
        else {
          StartTheNextChapter();
        }
      }
    }

    private void UpdateChapterEnd2(float stateTime) {
      if (stateTime == 0f) {
        m_tutorialIndex = 0;
      }

      if (MonoSingleton<UIDialogController>.Instance.NoDialogsOnScreen()) {
        if (m_tutorialIndex < ChapterController.m_postChapterPurchaseDialoags.Count) {
          MonoSingleton<UIDialogController>.Instance.ShowMessageDialog(ChapterController.m_postChapterPurchaseDialoags[m_tutorialIndex], new EventArguments());
          ++m_tutorialIndex;
        }
        else {
          StartTheNextChapter();
        }
      }
    }

    private void UpdateChapterReplay1(float stateTime) {
      // wait until the UI has finished paying off the duck meter.
      if (!m_tierController.IsTransitioning) {
        SetGameStateHandler(UpdateChapterReplay2);
      }
    }

    private void UpdateChapterReplay2(float stateTime) {
      if (stateTime == 0f) {
        // Begin unloading the tiers
        RemoveGameplay();
      }
      else if (!m_tierController.IsTransitioning)
      {
        m_tierController.ReplayCurrentChapter();
        // When the end of game dialog is re-triggered, restart the chapter
        SetGameStateHandler(UpdateChapterStart);
      }
    }

    private void ResetChapter() {
      Score = 0;
      MonoSingleton<UIHudController>.Instance.ClearScore();
      TotalFlagCount = 0;
      ChapterController.Reset();
    }

    private void RemoveGameplay() {
      m_playfield.GiveAllDucksToTheBrace();
      m_launcher.Hide();
      m_tierController.EndAll();
    }

    public int ChapterNumber {
      get {
        return m_tierController.ChapterNumber;
      }
    }

    public int TierNumber {
      get {
        return m_tierController.TierNumber;
      }
    }

    public int ChapterRemainingCount {
      get {
        return m_tierController.ChaptersRemainingCount;
      }
    }

    // used for scores
    public int Score {
      get {
        return m_gameScore;
      }
      set {
        m_gameScore = value;
      }
    }

    public int AddToScore(int delta) {
      Score += delta;
      return delta;
    }
    
    public int ExtraDuckScore {
      get {
        return m_extraDuckScore;
      }
      set {
        m_extraDuckScore = value;
      }
    }

    public int ScoreMultiplier {
      get {
        // A stored 0 reads as 1, so resetting the multiplier to 0 never zeroes scores.
        return m_scoreMultiplier != 0 ? m_scoreMultiplier : 1;
      }
      set {
        m_scoreMultiplier = value;
      }
    }

    public int BonusCounter {
      get {
        return m_bonusCounter;
      }
      set {
        m_bonusCounter = value;
        // The HUD counter is shown only while the value is nonzero.
        if (m_bonusCounter != 0) {
          MonoSingleton<UIHudController>.Instance.SetBonusCounter (m_bonusCounter);
          MonoSingleton<UIHudController>.Instance.SetBonusCounterActive (true);
        } else {
          MonoSingleton<UIHudController>.Instance.SetBonusCounterActive (false);
        }
      }
    }

    public int TotalFlagCount {
      get {
        return m_totalFlagCount;
      }
      set {
        m_totalFlagCount = value;
      }
    }
    
    public int FlagCount {
      get {
        return m_flagCount;
      }
      set {
        m_flagCount = value;
      }
    }

    public int PickUpFlag() {
      // FlagCount can go below 0 if more flags are picked up than were counted. UpdatePlaying
      // checks only for exactly 0.
      FlagCount--;
      TotalFlagCount++;

      return FlagCount;
    }

    private float TierTimer {
      set {
        // Negative times are clamped to 0. The panel is written only when the value changes.
        value = Mathf.Max(0f, value);
        if (TierTimer != value) {
          MonoSingleton<UIHudController>.Instance.m_bonusTimerPanel.Timer = value;
        }
      }
      get {
        return MonoSingleton<UIHudController>.Instance.m_bonusTimerPanel.Timer;
      }
    }
    public bool TierTimerIsRunning {
      get {
        return MonoSingleton<UIHudController>.Instance.m_bonusTimerPanel.TimerIsRunning;
      }
      set {
        MonoSingleton<UIHudController>.Instance.m_bonusTimerPanel.TimerIsRunning = value;
      }
    }

    public bool IsTimedTier {
      get {
        // Any tier with m_tierTime above 0 counts as timed.
        return m_tierController.CurrentTier.m_tierTime > 0;
      }
    }

    private void SetTierTimer() {
      TierTimer = m_tierController.CurrentTier.m_tierTime;
      MonoSingleton<UIHudController>.Instance.m_bonusTimerPanel.SetTimerActive(true);
    }

    public void StartTierTimer() {
      // Starting an already running timer is ignored, so the bonus music does not restart.
      if (IsTimedTier && !TierTimerIsRunning) {
        PlayOnBonusChannel(SoundDictionary.ClipType.BONUS_ROUND_MUSIC, false);
        TierTimerIsRunning = true;
      }
    }

    public void PauseTierTimer() {
      TierTimerIsRunning = false;
    }

    private void HideTierTimer() {
      MonoSingleton<UIHudController>.Instance.SetTimerActive(false);
    }

    public ChapterControlComponent ChapterController {
      get {
        return m_tierController.CurrentChapter;
      }
    }

    //
    // Ducks available for launch into the tier, in priority order
    //
    public int DuckReadyCount {
      get {
        // The ready count is capped by what the brace holds and by the free space under
        // m_mostDucksOnThePond, after awake playfield ducks and launcher ducks. For example, brace
        // 5 with limit 4, 2 awake and 1 in the launcher gives min(5, 1) = 1. The count is never
        // below 0.
        int count = m_brace.GetDuckCount();
        int remainingDuckCount = m_tierController.CurrentTier.m_mostDucksOnThePond - m_playfield.GetAwakeDuckCount() - m_launcher.GetDuckCount();
        count = Mathf.Min(count, remainingDuckCount);
        return Mathf.Max(0, count);
      }
    }

    //
    // If the player can add a duck to the tier
    //
    public bool OkToTakeADuck() {
      // Launching is allowed only in UpdatePlaying with an empty catcher and at least one ready
      // duck in the brace.
      bool isOkay = (GetGameStateHandler() == UpdatePlaying);  // chapter is running
      if (isOkay) {
        if (DuckReadyCount == 0) {
          isOkay = false;
        }

        isOkay &= (m_catcher.GetDuckCount() == 0);   // not waiting for duck to be returned
        isOkay &= (m_brace.GetDuckCount() > 0);      // duck is available
      }

      return isOkay;
    }

    //
    // Put the caught ball into one of the decks and trigger counting
    // for the TierActivity
    //
    public void HandleADuckCatch(Duck duck) {
      bool frontOfBrace = false;

      m_brace.TakeADuckFromTheCatcher(duck, frontOfBrace);
    }

    public void HandleADuckReturn(Duck duck, bool costsALife) {
      // The duck goes to the brace only if the playfield accepted it. costsALife has no effect
      // here.
      if (m_playfield.GiveADuck(duck, null)) {
        // remove the duck from the game
        m_brace.TakeADuck(duck);
      }
    }

    private bool GameIsOver {
      get {
        return false;
      }
    }

    public bool IsDuckReturnPhase {
      get {
        // Covers the return and payoff states. A timed tier also passes through UpdateTierEnd4a
        // for one frame.
        return (GetGameStateHandler() == UpdateTierEnd3 || GetGameStateHandler() == UpdateTierEnd4a);
      }
    }

    private void SetGameStateHandler(SimpleStateMachine.StateUpdateHandler newState) {
      m_stateMachine.SetState(newState);
    }

    private SimpleStateMachine.StateUpdateHandler GetGameStateHandler() {
      return m_stateMachine.CurrentState;
    }

    //
    // Audio related methods
    //
    private void InitAudioSources() {
      // One slot per MusicChannel value, with COUNT used as the array size.
      m_attachedAudioSources = new AttachedAudioSource[(int)MusicChannel.COUNT];

      // This call initializes all the channels
      GetAudioSourceForChannel(MusicChannel.MAIN);
      GetAudioSourceForChannel(MusicChannel.BONUS);
    }

    private AttachedAudioSource GetAudioSourceForChannel(MusicChannel channel) {
      // Sources are created lazily. If AudioManager is missing, the slot stays null and the caller
      // gets null.
      if (m_attachedAudioSources[(int)channel] == null &&
        MonoSingleton<AudioManager>.Instance != null) {
        m_attachedAudioSources[(int)channel] =
          MonoSingleton<AudioManager>.Instance.AttachAudioSourceOfKind(AudioManager.AudioSourceKind.MUSIC, this.gameObject);
      }

      return m_attachedAudioSources[(int)channel];
    }

    public void DuckMusicForClip(SoundDictionary.ClipType clipType) {
      GetAudioSourceForChannel(MusicChannel.MAIN).DuckForClipTime(clipType);
    }

    private void PlayOnBonusChannel(SoundDictionary.ClipType clipType, bool isLooping) {
      GetAudioSourceForChannel(MusicChannel.BONUS).Play(clipType, isLooping);
      // The main music is ducked under whatever is now playing on the bonus channel.
      GetAudioSourceForChannel(MusicChannel.MAIN).DuckUnderOtherAudioSource(GetAudioSourceForChannel(MusicChannel.BONUS));
    }
  }
}
