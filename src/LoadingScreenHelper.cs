/*
 * Shows a loading screen around an action. Show creates a host object with this component, whose
 * Awake starts loading the "loading" scene additively; Update then steps a state machine once per
 * frame: wait for the load, find the LoadingScreen, run the action, wait until the static isDone
 * flag is set, then destroy the screen and itself. A single helper is tracked at a time through a
 * static field.
 */
using UnityEngine;

/**
 * Loading screen helper
 */
public class LoadingScreenHelper : MonoBase
{
    protected enum GameState
    {
        Idle,
        Loading,
        Waiting,
        Done,
        Destroying
    }

    private static LoadingScreenHelper m_global;

    public System.Action m_action;

    private AsyncOperation m_asyncOp;
    protected GameState m_status = GameState.Idle;

    private LoadingScreen m_loadingScreen;

    /// <summary>
    /// Static, so code run by the action sets it to mark the end of its work; the helper sets it
    /// itself when there is no action.
    /// </summary>
    private static bool m_isDone = false;
    public static bool isDone
    {
        get { return m_isDone; }
        set { m_isDone = value; }
    }

    /**
     * Show
     */
    public static void Show(System.Action action)
    {
        // AddComponent runs Awake at once, so the scene load has already started before m_action
        // is assigned.
        var go = new GameObject();
        go.name = "loading_screen_helper";
        m_global = go.AddComponent<LoadingScreenHelper>();
        m_global.m_action = action;
    }

    private static void Reset()
    {
        m_global = null;
        isDone = false;
    }

    /**
     * Detect having loading screen
     */
    protected override void Awake()
    {
        DontDestroyOnLoad(gameObject);
        m_asyncOp = Application.LoadLevelAdditiveAsync("loading");
    }

    private void Update()
    {
        switch (m_status)
        {
            case GameState.Idle:
                if (m_asyncOp != null)
                {
                    m_status = GameState.Loading;
                }
                break;
            case GameState.Loading:
                if (m_asyncOp.isDone == true)
                {
                    // The LoadingScreen survived into this point through its own
                    // DontDestroyOnLoad; it is kept here so the Done state can destroy it.
                    m_loadingScreen = (LoadingScreen)FindObjectOfType(typeof(LoadingScreen));
                    m_status = GameState.Done;

                    if (m_action != null)
                    {
                        // After the action is invoked the helper stays in Waiting until isDone
                        // becomes true; nothing here times out.
                        m_status = GameState.Waiting;
                        m_action.Invoke();
                    }
                    else 
                    {
                        isDone = true;
                        m_status = GameState.Done;
                    }
                    
                }
                break;
            case GameState.Waiting:
                if (isDone == true)
                {
                    m_status = GameState.Done;
                }
                break;
            case GameState.Done:
                // Clears the static reference and isDone before destruction, so the next Show
                // waits afresh.
                Reset();
                if (m_loadingScreen)
                {
                    Destroy(m_loadingScreen.gameObject);
                }
                m_status = GameState.Destroying;
                Destroy(gameObject);
                break;
            // Destroy takes effect at the end of the frame, so this state only absorbs any Update
            // calls until then.
            case GameState.Destroying:
                {
                }
                break;
        }
    }
}
