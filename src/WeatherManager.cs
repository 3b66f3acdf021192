/*
 * Changes the scene's weather at random while a game runs. GameManager's GameStart event calls
 * RandomWeather, which picks one of weatherSettings and, when it differs from the current one,
 * fades the old weather's sprites out and the new one's in. It then starts CountToWeather, which
 * waits weatherDuration seconds and calls RandomWeather again, so changes repeat for as long as
 * the coroutines run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeatherManager : MonoBehaviour {
    public static WeatherManager instance;
    public WeatherModifier currentWeather;
    public float weatherDuration;
    public float weatherSwitchSpeed;
    public List<WeatherModifier> weatherSettings;
    public enum Weather { DAY, NIGHT, SNOW, RAIN, FOG, SUNNY }
    public IEnumerator counter;

    private void Awake() {
        // A second manager removes only its own component, not its GameObject.
        if (instance == null) {
            instance = this;
        } else {
            Debug.Log("Found 2 weather managers, Destoryed one at : " + gameObject.name);
            Destroy(this);
        }
    }

    private void OnEnable() {
        GameManager.GameStart += RandomWeather;
    }

    private void OnDisable() {
        GameManager.GameStart -= RandomWeather;
    }


    private void Update() {

    }
    public void RandomWeather() {
        var chance = Random.Range(0, weatherSettings.Count);

        // Settings are compared by their Weather name; picking the current one skips both fades
        // but still schedules the next change.
        if (weatherSettings[chance].name != currentWeather.name) {
            //Fade Out old weather
            if (currentWeather.weatherGo != null) {
                // Only direct children of weatherGo that have a SpriteRenderer are faded.
                for (int i = 0; i < currentWeather.weatherGo.transform.childCount; i++) {
                    GameObject child = currentWeather.weatherGo.transform.GetChild(i).gameObject;
                    if (child.GetComponent<SpriteRenderer>()) {
                        StartCoroutine(HideGraphics(child.GetComponent<SpriteRenderer>()));
                    }
                }
            }
            //Fade IN new Weather
            currentWeather = weatherSettings[chance];
            for (int i = 0; i < currentWeather.weatherGo.transform.childCount; i++) {
                GameObject child = currentWeather.weatherGo.transform.GetChild(i).gameObject;
                if (child.GetComponent<SpriteRenderer>()) {
                    StartCoroutine(ShowGraphics(child.GetComponent<SpriteRenderer>()));
                }
            }
        }
        counter = CountToWeather();
        StartCoroutine(counter);
    }
    /// <summary>
    /// Fades the sprite's alpha from 0 to 1 over weatherSwitchSpeed seconds, e.g. 2 seconds gives
    /// 0.25 after half a second, then sets exactly 1 because the last loop frame stops short of it.
    /// </summary>
    private IEnumerator ShowGraphics(SpriteRenderer sr) {
        float t = 0;

        while (t < weatherSwitchSpeed) {
            Color col = sr.color;
            float alpha = Mathf.Lerp(0, 1, t / weatherSwitchSpeed);
            col.a = alpha;
            sr.color = col;
            yield return null;
            t += Time.deltaTime;
        }
        sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, 1);
    }
    /// <summary>
    /// Same ramp from 1 down to 0, ending at exactly 0.
    /// </summary>
    private IEnumerator HideGraphics(SpriteRenderer sr) {
        float t = 0;

        while (t < weatherSwitchSpeed) {
            Color col = sr.color;
            float alpha = Mathf.Lerp(1, 0, t / weatherSwitchSpeed);
            col.a = alpha;
            sr.color = col;
            yield return null;
            t += Time.deltaTime;
        }
        sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, 0);
    }
    public IEnumerator CountToWeather() {
        yield return new WaitForSeconds(weatherDuration);
        RandomWeather();
    }

    public void EndGame() {
    }
}

[System.Serializable]
public class WeatherModifier {
    public WeatherManager.Weather name;
    public float scoreModifier;
    public float carSpeedModifier;
    public float playerSpeedModifier;
    public float brakeModifier;
    public GameObject weatherGo;
}
