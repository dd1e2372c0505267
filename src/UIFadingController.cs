using UnityEngine;

// This is the UI used in the story mode, providing 4 states for a UI element. It is complicated so be carefully to read through the whole class.

public class UIFadingController : MonoBehaviour {
    // Public members =========================
    public float m_lastingTime = 5.0f; // Lasting for this long after showing up
    public float m_fadingLength = 1.0f; //  The length of fading-in/out.
    public float m_ObjectiveFlickeringFadingLength = 1.0f; // If it is flickering, the flickering length  
    public float m_ObjectiveFlickeringLowestAlpha = 0.01f; // If it is user for objective, it will keep flickering. This alpha is how bright could be flicking to
    public string m_startFadingOutEvent = string.Empty; // When flickering, fading out evnet, the evnet name
    public string m_startFadingInEvent = string.Empty; // When flickering, fading in evnet, the evnet name
    // Private members ========================
    private float m_showingTime;
    private UIFadingState m_tempState;
    private UIFadingState m_currentState;
    private UIFadingState m_flickeringState = UIFadingState.FadeOut;
    private bool m_isAuto = true; // Controlled by story mode Manager or by manager manager 

    public   bool m_isAlwaysShowing;
    public bool m_isIncoming; // If the current state is 'showing' and this has been set to true, it immediately changes to fade out.
    public  string m_eventWhenIdle; // only for UI objective, when idle, send the event;
    public  bool m_isUI;
    private  UIWidget m_widget;
    private  Material m_textureMat;
    // I add this because current state of dialog can be set to showing by directly accessing 'm_currentState'
    private bool m_isDialog; // Force UI to stay on, for dialog asking for saving/pausing confirm.

    public bool m_isFlickering;
    public UIFadingState CurrentState {
		set{m_currentState = value;}
		 get {return m_currentState;}
	}

    public bool IsAuto {
        set { m_isAuto = value; }
        get { return m_isAuto; }
    }

    public bool IsDialog {
        set { m_isDialog = value; }
        get { return m_isDialog; }
    }

    public float LastingTime {
        set { m_lastingTime = value; }
        get { return m_lastingTime; }
    }

    /// <summary>
    /// For a widget only alpha moves; for a mesh material every channel moves by the same step, so
    /// the colour also brightens or darkens while fading.
    /// </summary>
    void SetColor(float interval) {
        if (m_isUI) {
            m_widget.color = new Color(m_widget.color.r, m_widget.color.g, m_widget.color.b, m_widget.color.a + interval);
        } else {
            m_textureMat.color = new Color(m_textureMat.color.r + interval, m_textureMat.color.g + interval, m_textureMat.color.b + interval, m_textureMat.color.a + interval);
        }
    }

    void SetColor(Color color) {
        if (m_isUI) {
            if (m_widget != null) {
                m_widget.color = new Color(color.r, color.g, color.b, color.a);
            }
        } else {
            m_textureMat.color = color;
        }
    }
    Color GetColor() {
        if (m_isUI) {
            return m_widget.color;
        } else {
            return m_textureMat.color;
        }
    }

    /// <summary>
    /// For widgets the marker's two colours are taken from the widget's own colour at alpha 0 and
    /// 1; for meshes the material starts from the marker's first colour. Reset then puts the
    /// element in Idle at that colour.
    /// </summary>
    void Awake() {
        if (m_isUI == false) {
            m_textureMat = GetComponent<MeshRenderer>().material;
            m_textureMat.color = GetComponent<UIStateMarker>().m_switchingColor1;
        }
        else
        {
            GetComponent<UIStateMarker>().m_switchingColor1 = new Color( GetComponent<UIWidget>().color.r,  GetComponent<UIWidget>().color.g,   GetComponent<UIWidget>().color.b , 0.0f);
            GetComponent<UIStateMarker>().m_switchingColor2 = new Color( GetComponent<UIWidget>().color.r,  GetComponent<UIWidget>().color.g,   GetComponent<UIWidget>().color.b , 1.0f);

            m_widget = gameObject.GetComponent<UIWidget>();
        }
        Reset();
    }

    // Update state is the building block of the whole story mode UI. It as four states. FadeIn->Showing->FadeOut->Idle
	void Update () {
        // The step is Time.deltaTime over m_fadingLength, so a full 0-to-1 alpha fade takes
        // m_fadingLength seconds; with 1.0 at 60 fps each frame moves alpha by about 0.0167.
        float interval = Time.deltaTime / m_fadingLength; // the alpha value added / subdued
        // raw controller can use the visibility but should not change visibility
        if (Time.timeScale.Equals(0.0f) && m_isDialog == false || m_currentState == UIFadingState.Pause)
            return;

        // Order of branches matters: while m_isDialog is true the Showing branch runs whatever the
        // state is, except FadeIn, which is checked first.
        if (m_currentState == UIFadingState.FadeIn) {
            // if the alpha is over the switching color 2's alpha, we show the item fully
            if (GetColor().a >= GetComponent<UIStateMarker>().m_switchingColor2.a ) {
                SetState(UIFadingState.Showing);  
            }
            else{ SetColor(interval); }

        } 
        // In the showing status, there are two things. One is if our lasting duration is over. The other is if it is set to be incoming
        else if (m_currentState == UIFadingState.Showing || m_isDialog == true) {
            // 1. 
            if (m_showingTime >= m_lastingTime && m_isAlwaysShowing == false) {
                SetState(UIFadingState.FadeOut);
                m_showingTime = 0.0f;
            }
            else{ m_showingTime += Time.deltaTime; }
            // Only if it is UI and it needs flickering, we can do this
            if (m_isFlickering) { DealFlickering(); }
            // 2.
            if (m_isAlwaysShowing == true && m_isIncoming == true) { 
                SetState(UIFadingState.FadeOut); m_showingTime = 0.0f; m_isAlwaysShowing = false; }
            
        } 

        // If it is in the FadeOut state
        else if (m_currentState == UIFadingState.FadeOut) {
            // If the alpha is below the init alpha (usually zero), we set the current state to idle. t means that we set is incoming to false
            if (GetColor().a <= GetComponent<UIStateMarker>().m_switchingColor1.a ) { 
                SetState(UIFadingState.Idle); m_isIncoming = false;
                
                // only for UIObjective
                if (!m_eventWhenIdle.Equals(string.Empty)) {
                    MonoSingleton<EventCenter>.Instance.SendMsg(m_eventWhenIdle, new EventArguments());
                }
            }
            else{ SetColor(-interval); }
        }
	}

    // Only for UI's flickering state
    void DealFlickering() {
        // The step is scaled by (1 - lowest alpha), so a swing between the lowest alpha and 1
        // still takes about m_fadingLength seconds; with 0.01 and 1.0 s at 60 fps each frame moves
        // alpha by about 0.0165.
        float interval = Time.deltaTime / m_fadingLength  * (1.0f - m_ObjectiveFlickeringLowestAlpha); ; // the alpha value subdued
        if (m_flickeringState == UIFadingState.FadeIn) {
            SetColor(interval);
            // The event name is sent once per turn of direction, only when it is not empty.
            if (GetColor().a >= 1.0f) {
                if (!m_startFadingOutEvent.Equals(string.Empty)) {
                    MonoSingleton<EventCenter>.Instance.SendMsg(m_startFadingOutEvent, new EventArguments());
                }
                m_flickeringState = UIFadingState.FadeOut;
            }
        } else if (m_flickeringState == UIFadingState.FadeOut) {
            SetColor(-interval);
            if (GetColor().a <= m_ObjectiveFlickeringLowestAlpha) {
                if (!m_startFadingInEvent.Equals(string.Empty)) {
                    MonoSingleton<EventCenter>.Instance.SendMsg(m_startFadingInEvent, new EventArguments());
                }
                m_flickeringState = UIFadingState.FadeIn;
            }
        }
    }

    // Recover to initial state 
    public void Reset() {
        m_currentState = UIFadingState.Idle;
		m_tempState = UIFadingState.FadeIn;
        SetColor(GetComponent<UIStateMarker>().m_switchingColor1);
        m_showingTime = 0.0f;
    }

    /// <summary>
    /// The current state is kept so that Play can resume it; calling Pause twice keeps Pause as the
    /// resume state.
    /// </summary>
    public void Pause() {
        m_tempState = m_currentState;
        m_currentState = UIFadingState.Pause;
    }

    /// <summary>
    /// Play resumes the state kept by Pause, or FadeIn after Reset.
    /// </summary>
    public void Play(bool isAlwaysShowing = false) {
        m_isAlwaysShowing = isAlwaysShowing;
        m_currentState = m_tempState;
    }
	
	/// <summary>
	/// Idle and FadeIn always reset colour and timer, even when the state change itself is refused
	/// because IsAuto is false.
	/// </summary>
	public void SetState(UIFadingState state){
        if (state == UIFadingState.Idle || state == UIFadingState.FadeIn) { Reset(); }
		if (m_isAuto == true) {
			m_currentState = state;
		}
	}

    // This function is used to make a new UI system for dialog. We need to copy the current states of the existing one.
    public void CopyState(UIFadingController source) {
        m_currentState = source.m_currentState;
        SetColor(source.GetColor());
        m_showingTime = source.m_showingTime;
        m_isAlwaysShowing = source.m_isAlwaysShowing;
        m_tempState = source.m_tempState;
        m_isAuto = source.m_isAuto;
        m_isIncoming = source.m_isIncoming;
        m_isFlickering = source.m_isFlickering;
        m_lastingTime = source.m_lastingTime;
    }
}
