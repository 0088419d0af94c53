/*
 * Boots an application-wide singleton behaviour and drives a set of static services through
 * ApplicationService. OnAwake fills a dictionary with default hints, lets a subclass edit it in
 * OnGameHint, and reads the values back. It then applies frame rate and locale and registers
 * services according to the hints. It invokes the services' Awake methods, calls OnGameStart,
 * invokes Start, and starts a coroutine that calls OnGameEndOfFrame after every frame. OnUpdate
 * runs the services' Update methods before input handling and OnGameUpdate, and OnTerminate calls
 * OnGameTerminate before the services' Destroy methods. DefaultExecutionOrder(-1) puts both
 * classes ahead of scripts with the default order of 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//! Core/ApplicationBehaviour
[DefaultExecutionOrder(-1)]
public abstract class ApplicationBehaviour : ApplicationBehaviour<ApplicationBehaviour>
{
    protected ApplicationBehaviour()
    {
    }
}

//! Core/ApplicationBehaviour
/*!
 * \class ApplicationBehaviour<T>
 */
[DefaultExecutionOrder(-1)]
public abstract class ApplicationBehaviour<T> : SingletonBehaviour<T> where T : SingletonBehaviour<T>
{
    #region ApplicationObject Hooks

    #region Platform Hint
    /// <summary>
    /// Frame rate passed to HardwareService.FrameRate; it starts at 60 and can be replaced through
    /// the "fps" hint key.
    /// </summary>
    private int m_HintFps;
    // language code. (ja-JP|en_US|fr_FR|de_DE|it_IT|zh_CN|zh_TW|ko_KR|es_ES|pt_BR. default ja-JP)
    private string m_HintLocalize;

    // USE all | 0 unuse
    private bool m_HintTouchpad;
    /// <summary>
    /// Gates registration of GamepadService; it is off unless a hint turns it on.
    /// </summary>
    private bool m_HintGamepad;

    // USE only
    private bool m_HintGesture;
    /// <summary>
    /// Gates registration of AcceleroMeter; it is read back from the "accelmeter" key, not from a
    /// key matching the field name.
    /// </summary>
    private bool m_HintAcrMeter;
    /// <summary>
    /// True when GPS gets registered; the "gps" hint may be a bool or a number, and the two cases
    /// configure GPS differently in OnAwake.
    /// </summary>
    private bool m_HintGPS;
    #endregion

    protected override void OnAwake()
    {
        name = nameWithoutClone;

        m_HintFps = 60;
        m_HintLocalize = "ja-JP";
        m_HintTouchpad = true;
        m_HintGamepad = false;

        m_HintGesture = true;
        m_HintAcrMeter = true;
        m_HintGPS = false;

        // These two GPS settings are kept as locals only; they are filled solely from the "gps"
        // hint and consumed by the registration branches below.
        bool __hintGPSOnDemand = false;
        float __hintGPSFrequency = 0f;

        // The dictionary is the only channel to OnGameHint: a subclass may overwrite keys or
        // remove them, and a removed key keeps the field default set above.
        Dictionary<string, object> __hint = new Dictionary<string, object>();
        __hint["fps"] = m_HintFps;
        __hint["localize"] = m_HintLocalize;
        __hint["touchpad"] = m_HintTouchpad;
        __hint["gamepad"] = m_HintGamepad;
        __hint["gesture"] = m_HintGesture;
        __hint["accelmeter"] = m_HintAcrMeter;
        __hint["gps"] = m_HintGPS;

        OnGameHint(__hint);

        // Values are read back with hard casts, so a boxed value of the wrong type (for example a
        // long or a double under "fps") throws InvalidCastException here.
        if (__hint.ContainsKey("fps"))
        {
            m_HintFps = (int)(__hint["fps"]);
        }
        if (__hint.ContainsKey("localize"))
        {
            m_HintLocalize = (string)(__hint["localize"]);
        }
        if (__hint.ContainsKey("touchpad"))
        {
            m_HintTouchpad = (bool)(__hint["touchpad"]);
        }
        if (__hint.ContainsKey("gamepad"))
        {
            m_HintGamepad = (bool)(__hint["gamepad"]);
        }
        if (__hint.ContainsKey("gesture"))
        {
            m_HintGesture = (bool)(__hint["gesture"]);
        }
        if (__hint.ContainsKey("accelmeter"))
        {
            m_HintAcrMeter = (bool)(__hint["accelmeter"]);
        }
        if (__hint.ContainsKey("gps"))
        {
            // A bool selects on-demand mode; any other value is stringified and parsed with
            // ToFloat(0f) as a frequency, and GPS is switched on. For example, true gives
            // on-demand GPS, 5 gives frequency 5 with on-demand off, and false registers no GPS.
            if ((__hint["gps"] is bool))
            {
                m_HintGPS = __hintGPSOnDemand = ((bool)(__hint["gps"]));
            }
            else
            {
                __hintGPSFrequency = __hint["gps"].ToString().ToFloat(0f);
                m_HintGPS = true;
            }
        }

        // Frame rate and locale are applied before any service is registered or awakened.
        HardwareService.FrameRate(m_HintFps);
        HardwareService.Localize(m_HintLocalize);

        if (Camera.main.viewport())
        {
            Camera.main.viewport().ApplyOnAwake();
        }

        // Every registration uses order 0, so ApplicationService runs these in registration order;
        // Platform takes part only in Destroy.
        ApplicationService.Regist(
            typeof(Platform),
            0,
            "Destroy"
            );
        ApplicationService.Regist(
            typeof(SceneService),
            0,
            "Awake"
            );
        ApplicationService.Regist(
            typeof(TimeService),
            0,
            "Awake",
            "Update"
            );
        if (m_HintTouchpad)
        {
            ApplicationService.Regist(
		typeof(TouchpadService),
                0,
                "Awake",
                "Update"
            );
        }
        if (m_HintGamepad)
        {
            ApplicationService.Regist(
                typeof(GamepadService),
                0,
                "Awake",
                "Update"
            );
        }
        if (m_HintGesture)
        {
            ApplicationService.Regist(
                typeof(GestureService),
                0,
                "Awake",
                "Update"
            );
        }
        if (m_HintAcrMeter)
        {
            ApplicationService.Regist(
		typeof(AcceleroMeter),
                0,
                "Awake",
                "Update"
            );
        }
        // Both GPS branches register only Awake, not Update, and differ only in the frequency
        // fields they set on GPS.
        if (m_HintGPS && __hintGPSOnDemand)
        {
            ApplicationService.Regist(
                typeof(GPS),
                0,
                "Awake"
            );
            GPS.frequency = -1f;
            GPS.frequencyOnce = true;
        }
        if (m_HintGPS && !__hintGPSOnDemand)
        {
            ApplicationService.Regist(
                typeof(GPS),
                0,
                "Awake"
            );
            GPS.frequency = __hintGPSFrequency;
        }

        // Service Awake methods run before OnGameStart, so start code in a subclass sees
        // initialised services; Start methods run after it.
        ApplicationService.Invoke("Awake");

        OnGameStart();

        ApplicationService.Invoke("Start");

        // The coroutine loops for as long as this behaviour runs it, calling OnGameEndOfFrame once
        // per frame.
        StartCoroutine(EndOfFrame());
    }

    protected override void OnUpdate()
    {
        ApplicationService.Invoke("Update");

        // A true result from OnGameInput means the subclass handled input itself and suppresses
        // the default quit-key and menu-key handling.
        if (!OnGameInput())
        {
            // Check Quit Button
            if (HardwareService.IsQuitKeyPressed())
            {
                HardwareService.ApplicationQuit();
            }
            // Check Menu Button
            if (HardwareService.IsMenuPressed())
            {
                HardwareService.ApplicationPause();
            }
        }

        OnGameUpdate();
    }

    private IEnumerator EndOfFrame()
    {
        // A single WaitForEndOfFrame instance is reused for every yield instead of being allocated
        // each frame.
        WaitForEndOfFrame __eof = new WaitForEndOfFrame();
        while(true)
        {
            yield return __eof;
            OnGameEndOfFrame();
        }
    }

    protected override void OnTerminate()
    {
        // Game teardown runs first, then the Destroy methods registered above (only Platform's)
        // run in sorted order.
        OnGameTerminate();

        ApplicationService.Invoke("Destroy");
    }

    #endregion
    #region ApplicationBehaviour Hooks
    /// <summary>
    /// The default hooks do nothing; a subclass overrides only the ones it needs.
    /// </summary>
    protected virtual void OnGameHint(Dictionary<string, object> hint) { }

    /// <summary>
    /// The default return is false, so quit and menu handling applies unless a subclass overrides
    /// this.
    /// </summary>
    protected virtual bool OnGameInput() { return false; }
    protected virtual void OnGameStart() { }
    protected virtual void OnGameUpdate() { }
    protected virtual void OnGameEndOfFrame() { }
    protected virtual void OnGameTerminate() { }
    #endregion
}
