using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
///  Input layer that does nothing more than that it pass the event to the recorder
/// </summary>
public class InputRecorderLayer : InputLayer<EventArgs>
{
    // Input recorder.
    protected InputRecorder m_recorder;

    public InputRecorderLayer(InputRecorder recorder){
        m_recorder = recorder;
    }

    public override void OnEvent(EventArgs args)
    {
        // The base layer handles the event first, then it is recorded.
        base.OnEvent(args);

        // Every event passing this layer is forwarded; the recorder decides whether to keep it.
        m_recorder.OnEvent(args);
    }
}

/// <summary>
///  Records all events inside the InputManager
/// </summary>
public class InputRecorder:ScriptableObject{
    /// <summary>
    /// BinaryFormatter needs this attribute, and each stored event object must be serializable as
    /// well.
    /// </summary>
    [Serializable]
    protected class InputEvent{
        public int m_frame;
        public EventArgs m_event;
    }

    protected List<InputEvent> m_events = new List<InputEvent>();

    /// <summary>
    /// Replays events at their recorded frame offsets. E.g. with refFrame 100, an event at frame 3
    /// is pushed once frameCount reaches 102.
    /// </summary>
    public static IEnumerator CoReplayEvents(InputRecorder record){
        int refFrame = Time.frameCount;

        // Replay events
        foreach(InputEvent e in record.m_events){
            // Wait for extra frame to swallow the event
            if(e.m_frame > Time.frameCount + 1 - refFrame){
                yield return null;

                // clean buffer
                InputManager.ClearEvents();
            }

            // Wait for next event
            while(e.m_frame > Time.frameCount + 1 - refFrame){
                yield return null;
            }

            // Events that share a frame are pushed in the same frame, in recorded order.
            InputManager.PushEvent(e.m_event);
        }

        // Let the last event be dispatched before the buffer is cleaned.
        yield return null;
        InputManager.ClearEvents();
    }
    // The InputManager the layer was added to; a scene load replaces the manager.
    private InputManager m_manager;

    private void Awake()
    {
        InputRecorderLayer layer = new InputRecorderLayer(this);

        // The manager that got the layer is kept so Start can tell when it has been replaced and
        // add a new layer.
        m_manager = InputManager.Instance;
        InputManager.AddLayer(layer);
    }

    #region property
    protected bool IsEnabled{get;set;}
    #endregion

    public void OnEvent(EventArgs eventArgs){
        if(!IsEnabled)
        {
            return;
        }

        InputEvent e = new InputEvent();

        // The frame is relative to Start. Before Start, IsEnabled is false, so nothing is
        // recorded.
        e.m_frame = Time.frameCount - m_refFrame;
        e.m_event = eventArgs;
        
        m_events.Add(e);
    }

    private int m_refFrame = -1;

    public void Start(){
        // Awake adds a fresh layer to the current manager.
        if(m_manager != InputManager.Instance)
        {
            Awake();
        }

        // Starting a recording discards the previous one.
        m_events.Clear();

        IsEnabled = true;

        m_refFrame = Time.frameCount;
    }

    public void Stop()
    {
        IsEnabled = false;
    }

    public void Serialize(Stream stream)
    {
        BinaryFormatter formatter = UnitySerialization.CreateBinaryFormatter();

        // Only the event list is written; Deserialize replaces it as a whole.
        formatter.Serialize(stream, this.m_events);
    }

    public void Deserialize(Stream stream)
    {
        BinaryFormatter formatter = UnitySerialization.CreateBinaryFormatter();

        this.m_events = (List<InputEvent>)formatter.Deserialize(stream);
    }
}
