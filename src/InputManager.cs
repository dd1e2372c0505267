/*
 * Collects input events each frame from a touch implementation, a keyboard implementation and
 * events pushed by code, and dispatches them to named layers. Awake creates the keyboard and its
 * down, hold and up layers. Layers are kept in registration order, which is also dispatch order.
 * Queries such as GetEvent gather the frame's events on demand and cache them. Update hands every
 * event to each layer that accepts it and then drops the cache. Handlers attach to a layer by
 * name, and keyboard handlers also register their key with the keyboard implementation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//! Manager of all the input events.
public class InputManager : MonoSingleton<InputManager> {
    
    /// <summary>
    /// Names used to find the keyboard layers in AddHandler and the other lookups.
    /// </summary>
    public static string KeyDownLayer	= "keyDownLayer";
    public static string KeyHoldLayer	= "keyHoldLayer";
    public static string KeyUpLayer		= "keyUpLayer";
    
    private ImplementationBase m_Implementation = null;
    private ImplementationKeyboard m_keyboard = null;
    /// <summary>
    /// Events of the current frame; null forces the next query to gather again.
    /// </summary>
    private List<EventArgs> events = null;
    /// <summary>
    /// -1 never equals a frame count, so the first query always gathers.
    /// </summary>
    private int eventsFrame = -1;
    /// <summary>
    /// Pushed events stay here and are appended to every gather until ClearEvents, so one push
    /// repeats every frame.
    /// </summary>
    private List<EventArgs> fakeEvents = new List<EventArgs>();
    
    private InputLayerBase[] m_InputLayers = {};

	public InputManager () : base()
	{
		initImplementation();
	}
    
    public static void AddLayer(InputLayerBase layer) {
        ArrayExt.PushBack(ref Instance.m_InputLayers, layer);
    }

    public static void InitKeyboards() {
		Instance.m_keyboard = new ImplementationKeyboard();
        
        KeyboardLayer<KeyDownEventArgs> downKeyLayer = new KeyboardLayer<KeyDownEventArgs>() { Name = KeyDownLayer };
        KeyboardLayer<KeyHoldEventArgs> holdKeyLayer = new KeyboardLayer<KeyHoldEventArgs>() { Name = KeyHoldLayer };
        KeyboardLayer<KeyUpEventArgs> upKeyLayer	 = new KeyboardLayer<KeyUpEventArgs>()   { Name = KeyUpLayer };

        AddLayer(downKeyLayer);
        AddLayer(holdKeyLayer);
        AddLayer(upKeyLayer);
    }
    
    protected override void Awake()
    {
        InitKeyboards();
    }

    private void initImplementation()
    {
        // GetKey, GetAxis and the other direct queries go to this implementation, not to
        // m_keyboard.
        m_Implementation = new ImplementationMobile();
    }

    public static bool AddHandler<T>(string layerName, EventHandler<T> handler) {
		// Only the first layer with the name gets the handler; false means no layer has that name.
		foreach (InputLayerBase layer in Instance.m_InputLayers) {
            if (layer.Name == layerName) {
                layer.AddHandler(handler);
                return true;
            }
        }
        return false;
    }

    public static bool RemoveHandler<T>(string layerName, EventHandler<T> handler) {
		foreach (InputLayerBase layer in Instance.m_InputLayers) {
            if (layer.Name == layerName) {
                layer.RemoveHandler(handler);
                return true;
            }
        }
        return false;
    }

    public static bool AddKeyboardHandler<T>(string layerName, string keyName, EventHandler<T> handler) where T : KeyboardEventArgs {
    
		// Returns false before InitKeyboards has run, since there is no keyboard to register the
		// key with.
		if( Instance.m_keyboard == null )
		{
			return false;
		}
	
		foreach (InputLayerBase layer in Instance.m_InputLayers) {
            // The layer must be a keyboard layer of the same event type; the key name is then
            // registered so the keyboard implementation produces events for it.
            if (layer.Name == layerName && layer is KeyboardLayer<T>) {
                layer.AddHandler(handler, keyName);
				Instance.m_keyboard.AddKeyEventName<T>(keyName);
                return true;
            }
        }
        return false;
    }

    public static bool RemoveKeyboardHandler<T>(string layerName, string keyName, EventHandler<T> handler) where T : KeyboardEventArgs {
    
		if( Instance.m_keyboard == null )
		{
			return false;
		}
	
		foreach (InputLayerBase layer in Instance.m_InputLayers) {
            // Unlike adding, the layer is matched by name alone.
            if (layer.Name == layerName) {
                layer.RemoveHandler(handler, keyName);
				Instance.m_keyboard.RemoveKeyEventName<T>(keyName);
                return true;
            }
        }
        return false;
    }

	public static bool IsPositionOnObject(Vector3 pos, GameObject obj, Camera camera)
	{
        Ray ray = camera.ScreenPointToRay(pos);
        RaycastHit hit = new RaycastHit();
        // The mask holds only the object's layer, e.g. layer 8 gives 1 << 8 = 256, so colliders on
        // other layers cannot block the ray. The nearest hit must be obj itself; a collider on a
        // child does not count.
        LayerMask lm = (LayerMask) ( 1 << obj.layer );

        if ( Physics.Raycast (ray, out hit, float.PositiveInfinity, lm ) )
		{
            UnityEngine.Object rayhit = hit.transform.gameObject;
			
            if ( object.ReferenceEquals( rayhit, obj ) )
			{
                return true;
            }
        }
        return false;
    }

    public static GameObject GetTouchedObject(Vector3 pos, LayerMask lm) {
        Camera[] cameras = Camera.allCameras;
        foreach (Camera camera in cameras) {
            // Cameras that render none of lm's layers are skipped. For example, lm with layers 8
            // and 9 (768) and a camera mask of layer 9 only (512): 768 & 512 = 512, so that camera
            // is tried.
            if ((camera.cullingMask & lm.value) == 0) {
                continue;
            }
            Ray ray = camera.ScreenPointToRay(pos);
            RaycastHit hit;
            
            // The nearest hit in lm must also be on a layer this camera renders; in the example
            // above, a hit on layer 8 gives 256 & 512 = 0, and the next camera is tried.
            if (Physics.Raycast (ray, out hit, float.PositiveInfinity, lm)
                && hit.transform.gameObject != null
                && ((1 << hit.transform.gameObject.layer & camera.cullingMask) != 0)
                ) {
                return hit.transform.gameObject;
            }
        }
        return null;
    }

    public static GameObject GetTouchedObjectByCameraAndLayer(Vector3 pos, Camera camera, LayerMask lm) {
        if (camera == null) {
            return null;
        }
        Ray ray = camera.ScreenPointToRay(pos);
        RaycastHit hit;
        
        // No culling check is made here: any hit within lm counts, even on layers the camera does
        // not render.
        if (Physics.Raycast (ray, out hit, float.PositiveInfinity, lm)
            && hit.transform.gameObject != null) {
            return hit.transform.gameObject;
        } else {
            return null;
        }
    }

    public static GameObject GetTouchedObjectByCamera(Vector3 pos, Camera camera) {
        if (camera == null) {
            return null;
        }
        Ray ray = camera.ScreenPointToRay(pos);
        RaycastHit hit;
        
        // The ray uses the default raycast layers and stops at the nearest collider, so a collider
        // the camera does not render, lying in front of the target, makes this return null.
        if (Physics.Raycast (ray, out hit, float.PositiveInfinity)
            && hit.transform.gameObject != null
            && ((camera.cullingMask & 1 << hit.transform.gameObject.layer) != 0)
            ) {
            return hit.transform.gameObject;
        } else {
            return null;
        }
    }
    
    /// <summary>
    /// Events are cached for the frame they were gathered in: a new frame, or Update resetting the
    /// list to null, gathers them again. Fake events are added after real ones, so GetEvent
    /// prefers real events.
    /// </summary>
    protected static void UpdateEvents() {
        if (Instance.events == null || Instance.eventsFrame != Time.frameCount) {
            Instance.eventsFrame = Time.frameCount;
            // Events are ordered touch first, then keyboard, then pushed events.
            Instance.events = Instance.m_Implementation.GetEvents();
            if (Instance.m_keyboard != null) {
                Instance.events.AddRange(Instance.m_keyboard.GetEvents());
            }
            Instance.events.AddRange(Instance.fakeEvents);
        }
    }
    
    public static T GetEvent<T>() where T : System.EventArgs {
        UpdateEvents();
        foreach (EventArgs e in Instance.events) {
            if (e is T) {
                return (T)e;
            }
        }
        return null;
    }

    public static T GetValidEventByLayer<T>(string lname) where T : System.EventArgs {
        UpdateEvents();
        // Each layer with that name is checked in order, and the first T event it accepts is
        // returned; null if there is none.
        foreach (InputLayerBase layer in Instance.m_InputLayers) {
            if (layer.Name != lname) {
                continue;
            }
            foreach (EventArgs e in Instance.events) {
                if (e is T && layer.IsValid(e)) {
                    return (T)e;
                }
            }
        }
        return null;
    }

    public static bool GetKeyDown(KeyCode kc) {
        return Instance.m_Implementation.GetKeyDown(kc);
    }
    
    public static bool GetKeyUp(KeyCode kc) {
        return Instance.m_Implementation.GetKeyUp(kc);
    }
    
    public static bool GetKey(KeyCode kc) {
        return Instance.m_Implementation.GetKey(kc);
    }
    
    public static float GetAxis(string an) {
        return Instance.m_Implementation.GetAxis(an);
    }
    
    /// <summary>
    /// An event pushed after this frame's gather appears from the next gather on.
    /// </summary>
    public static void PushEvent(EventArgs ev) {
        Instance.fakeEvents.Add(ev);
    }
    
    public static void ClearEvents() {
        Instance.fakeEvents.Clear();
    }
    
    void Update() {
        UpdateEvents();
        // Each layer receives all the events it accepts before the next layer is visited.
        foreach (InputLayerBase layer in m_InputLayers) {
            foreach (EventArgs e in events) {
                if (layer.IsValid(e)) {
                    layer.OnEvent(e);
                }
            }
        }
        // After this, queries later in the same frame gather again from the implementations.
        events = null;
    }
}
