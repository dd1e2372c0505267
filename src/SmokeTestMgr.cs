using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Smoke test manager.
/// </summary>
public class SmokeTestMgr
{
    /// <summary>
    /// JSON keys shared by Upload and Download; both sides must use the same names.
    /// </summary>
    protected const string KEY_RECORDING = "data";
    protected const string KEY_RNGSEED = "rng_seed";

    /// <summary>
    /// Enum for the state of SmoketestMgr.
    /// 
    ///                NotStarted ==> Downloading ==> Ready ==> Run ==> Running ==> Done ==> Idle
    ///  
    /// Desription of the states:
    /// NotStarted: have not started the routine, still waiting for game to init
    /// 
    /// Downloading: download the test from server
    /// 
    /// Ready: Once the test has been downloaded, it's ready to run
    /// 
    /// Run: press play button of the game
    /// 
    /// Running: The game is running the smoke test
    /// 
    /// Done: Smoke test is finished
    /// </summary>
    private enum SmoketestState
    {
        /// <summary>
        /// Update advances states with ++ and IsReady compares with &gt;=, so member order is the
        /// state order.
        /// </summary>
        NotStarted,
        Downloading,
        Ready,
        Run,
        Running,
        Done,
        Idle,
    }

    /// <summary>
    /// Smoketest state.
    /// </summary>
    private static SmoketestState m_smoketestState;

    /// <summary>
    /// Whether the smoketest is running.
    /// </summary>
    private static bool m_isRunning;

    /// <summary>
    /// Async WW.
    /// </summary>
    protected static AsyncWWW m_asyncWWW;

    /// <summary>
    /// Contains all the test loaded for this run
    /// </summary>
    protected static Dictionary<string, SmokeTest> m_tests = new Dictionary<string, SmokeTest>();

    public SmokeTestMgr():
        base(){
    }

    #region debug menu
    /// <summary>
    /// Never null when read, because a recorder is created on first access.
    /// </summary>
    private static InputRecorder m_recorder
    {
        get
        {
            if(m_internal_recorder == null)
            {
                // Create the manager on the fly.
                m_internal_recorder = ScriptableObject.CreateInstance<InputRecorder>();
            }

            return m_internal_recorder;
        }

        set{
            m_internal_recorder = value;
        }
    }
    static InputRecorder m_internal_recorder = null;

    /// <summary>
    /// Starts the record.
    /// </summary>
    [DebugMenuItem("QA/Smoke Test/Record")]
    public static void StartRecord(){
        m_recorder.Start();
    }

    /// <summary>
    /// Stops the record.
    /// </summary>
    [DebugMenuItem("QA/Smoke Test/Stop")]
    public static void StopRecord(){
        m_recorder.Stop();
    }

    /// <summary>
    /// Replay this instance.
    /// </summary>
    [DebugMenuItem("QA/Smoke Test/Replay")]
    private static void menu_Replay()
    {
        if(m_recorder == null){
            return;
        }

        // Stop recording so the replayed events are not appended to the recording again.
        m_recorder.Stop();
        // Starting at Run skips downloading and replays the recording now in memory.
        m_isRunning = true;
        m_smoketestState = SmoketestState.Run;
    }

    public static void Replay()
    {
        AsyncCoroutine ac = new AsyncCoroutine(InputRecorder.CoReplayEvents(m_recorder));

        // Reaching Done makes the next Update quit the application.
        ac.m_onFinishListeners += (x)=>{
            m_smoketestState = SmoketestState.Done;
        };
    }

    public static void Upload(string test)
    {
        MemoryStream stream = new MemoryStream();

        // Serialize recording
        m_recorder.Serialize(stream);

        // GetBuffer may be longer than the data, so only Length bytes are encoded.
        string base64 = Convert.ToBase64String(stream.GetBuffer(), 0, (int)stream.Length);

        // Set data protocol
        Hashtable postData = new Hashtable();

        postData[KEY_RECORDING] = base64;
        // The seed travels with the recording so Download can reseed the generator before replay.
        postData[KEY_RNGSEED] = RandomExt.Seed.ToString();

        string json = MiniJsonExtensions.toJson(postData);

        // Generate url
        string url = JiraBugReport.URIPathCombine(Globals.Instance.m_systemSettings.m_debugSettings.m_smoketestUrlBase, test);

        // Submit job
        #pragma warning disable 219
        AsyncWWW r = new AsyncWWW(Rest.Post(url, json, Rest.ContentType.JSON));
        #pragma warning restore 219
    }
    #endregion

    #region property
    public static bool IsRunning{get{return m_isRunning;}}
    public static bool IsReady
    {
        get
        {
            // True when no smoke test is running, or once the running test has finished
            // downloading.
            return !IsRunning || m_smoketestState >= SmoketestState.Ready;
        }
    }
    #endregion

    #region functions
    /// <summary>
    /// Awake this instance.
    /// </summary>
    public static void Awake()
    {
        // A smoke test name on the command line turns on the automatic run; an empty name leaves
        // it off.
        if(CommandLineOptions.Parse().SmokeTestName != string.Empty)
        {
            m_isRunning = true;
        }
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    public static void Update(){
        if(!IsRunning)
        {
            return;
        }

        // One transition per call, so each state lasts at least one frame.
        switch(m_smoketestState)
        {
            // Downloading
            case SmoketestState.NotStarted:
                {
                    Debug.Log("Downloading smoketest...");
                    Download(CommandLineOptions.Parse().SmokeTestName);

                    ++m_smoketestState;
                }
                break;
            case SmoketestState.Downloading:
                {
                    // Also true when the fetch failed; the failure is only logged.
                    if(isDone)
                    {
                        Debug.Log("Smoketest waiting for game...");
                        ++m_smoketestState;
                    }
                }
                break;

            case SmoketestState.Ready:
                {
                    // Counts seconds since application startup, not since entering Ready.
                    if(Time.realtimeSinceStartup > Globals.Instance.m_systemSettings.m_debugSettings.m_smoketestWaitStartSec)
                    {
                        ++m_smoketestState;
                    }
                }
                break;
            // Running
            case SmoketestState.Run:
                {
                    Debug.Log("Running smoketest...");
                    Replay();

                    ++m_smoketestState;
                }
                break;
            // Nothing to do here; the replay's finish listener sets Done.
            case SmoketestState.Running:
                {
                }
                break;
            // Finished
            case SmoketestState.Done:
                {
                    Debug.Log("Smoketest finished.");
                    m_isRunning = false;

                    // Application.Quit has no effect in the editor.
                    Application.Quit();

                    // Moving on to Idle reaches the default case, so Quit is requested only once.
                    ++m_smoketestState;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Download the specified test.
    /// </summary>
    /// <param name='test'>
    /// Test.
    /// </param>
    public static void Download(string test)
    {
        // Generate url
        string url = JiraBugReport.URIPathCombine(Globals.Instance.m_systemSettings.m_debugSettings.m_smoketestUrlBase, test);

        // Submit job
        m_asyncWWW = new AsyncWWW(Rest.Get(url));

        // Attach listener
        m_asyncWWW.m_onFinishListeners += (x) =>
        {
            AsyncWWW www = x as AsyncWWW;

            // On error, the seed and recording stay unchanged.
            if(www.m_www.error != null)
            {
                Debug.LogError("Unable to fetch: " + url);
            }else
            {
                // Deseralize response
                Hashtable hash = MiniJSON.jsonDecode(www.m_www.text) as Hashtable;

                // The generator is reseeded before loading so the replay draws the same random
                // sequence as the recorded run.
                int seed = Convert.ToInt32(hash[KEY_RNGSEED]);
                RandomExt.Init(seed);

                // Load recording.
                string data = hash[KEY_RECORDING] as string;

                // Seralize to stream
                MemoryStream stream = new MemoryStream(Convert.FromBase64String(data));

                // Replaces the recorder's events; a later Start clears them again.
                m_recorder.Deserialize(stream);
            }
        };
    }

    /// <summary>
    /// Whether the test download is done.
    /// </summary>
    /// <value><c>true</c> if this instance is done; otherwise, <c>false</c>.</value>
    public static bool isDone
    {
        get
        {
            // False until a download has been started.
            return m_asyncWWW != null && m_asyncWWW.isDone;
        }
    }

    public static void Init(){
    }

    public static void Add(SmokeTest test){
        // Dictionary.Add throws on a duplicate key, so test names must be unique.
        m_tests.Add(test.name, test);
    }

    public static SmokeTest Find(string name){
        SmokeTest v;
        // Returns null for an unknown name.
        if(m_tests.TryGetValue(name, out v)){
            return v;
        }

        return null;
    }
    #endregion
}

/// <summary>
///  Base class for smoke test.
/// </summary>
public abstract class SmokeTest:MonoBase{
    protected SmokeTest()
    {
    }

    protected override void Awake ()
    {
        // Each test registers itself under its object name when it wakes.
        SmokeTestMgr.Add(this);
    }
}
