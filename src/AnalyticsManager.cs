/*
 * Forwards game events to Firebase Analytics. The static helpers pass an event name, one parameter
 * name and a value straight to FirebaseAnalytics.LogEvent. The instance methods build on
 * LogEventString, reuse the event name as the parameter name, and are reached through the single
 * instance that Awake keeps.
 */
using Firebase.Analytics;
using UnityEngine;

public class AnalyticsManager : MonoBehaviour {
    public static AnalyticsManager instance;

    public AnalyticsManager () {

    }

    /// <summary>
    /// The first instance becomes the shared one; any later copy removes only this component and
    /// leaves its GameObject in place.
    /// </summary>
    private void Awake () {
        if (instance == null) {
            instance = this;
        } else {
            Debug.Log ("Found another Instance of analytics manager");
            Destroy (this);
        }
    }

    private void Update () {

    }

    public static void LogEventFloat (string eventName, string paramName, float value) {
        FirebaseAnalytics.LogEvent (eventName, paramName, value);
    }

    public static void LogEventString (string eventName, string paramName = null, string value = null) {
        FirebaseAnalytics.LogEvent (eventName, paramName, value);
    }
    public static void LogEventInt (string eventName, string paramName, int value) {
        FirebaseAnalytics.LogEvent (eventName, paramName, value);
    }

    /// <summary>
    /// A value equal to the string "null", including the default, is logged as "true"; e.g.
    /// LogString("Shop", "gold") logs event Shop with parameter Shop = "gold".
    /// </summary>
    public void LogString (string name, string value = "null") {
        LogEventString (name, name, value == "null" ? "true" : value);
    }

    /// <summary>
    /// Calls with a single argument bind here rather than to the optional-parameter overload,
    /// giving the same "true" value.
    /// </summary>
    public void LogString (string name) {
        LogEventString (name, name, "true");
    }
    #region Analytics Methods : )
    public void Retry () {
        LogEventString ("Retry", "Retry", "True");
    }

    public void GameStart () {
        LogEventString ("GameStart", "GameStart", "True");
    }

    public void EnteredOptions () {
        LogEventString ("EnteredOptions", "EnteredOptions", "True");
    }

    public void EnteredShop () {
        LogEventString ("EnteredShop", "EnteredShop", "True");
    }
    #endregion
}
