/*
 * Keeps a persistent menu object that caps the screen resolution, fires a rhythm event on a timed
 * schedule, and loads a named scene behind a loading screen. Awake registers the static instance,
 * marks the object to survive scene loads and fixes the resolution. OnEnable starts the rhythm
 * loop, which LevelLoading stops before it loads. IsLoaded is the separate step that hides the
 * loading screen and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class LoadDemoLevel : MonoBehaviour
{
    public static LoadDemoLevel instance;
    public GameObject loadingScreen;
    public GameObject mainScreen;
    public string levelName;
    public float rythmDelayInitial1;
    public float rythmDelayInitial2;
    public float rythmDelayInitial3;
    public float rythmDelayInitial4;
    public UnityEvent rythmThing;
    public float rythmDelay = 1;
    private Resolution baseResolution;
    private Coroutine c_EffectInRythm;
    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
        FixResolution();
    }
    /// <summary>
    /// Scales the current resolution down to 1136 pixels wide while keeping its aspect ratio, e.g.
    /// 1920x1080 gives m≈1.69 and 1136x639; widths up to 1136 are left alone.
    /// </summary>
    public void FixResolution()
    {
        baseResolution = Screen.currentResolution;
        if (baseResolution.width > 1136)
        {
            float m = baseResolution.width / 1136.0f;
            Screen.SetResolution(Mathf.RoundToInt(baseResolution.width / m), Mathf.RoundToInt(baseResolution.height / m), true);
        }
    }
    void OnEnable()
    {
        c_EffectInRythm = StartCoroutine(EffectInRythm());
    }
    public void LoadLevel()
    {
        StartCoroutine(LevelLoading());
    }
    /// <summary>
    /// Fires the event after each of the first three delays, then after the fourth starts firing
    /// every rythmDelay seconds until the coroutine is stopped.
    /// </summary>
    IEnumerator EffectInRythm()
    {

        yield return new WaitForSeconds(rythmDelayInitial1);
        rythmThing.Invoke();
        yield return new WaitForSeconds(rythmDelayInitial2);
        rythmThing.Invoke();
        yield return new WaitForSeconds(rythmDelayInitial3);
        rythmThing.Invoke();
        yield return new WaitForSeconds(rythmDelayInitial4);
        while (true)
        {
            rythmThing.Invoke();
            yield return new WaitForSeconds(rythmDelay);
        }
    }
    IEnumerator LevelLoading()
    {
        yield return new WaitForSeconds(.5f);
        if (loadingScreen)
        {
            loadingScreen.SetActive(true);
        }
        if (mainScreen)
        {
            mainScreen.SetActive(false);
        }
        StopCoroutine(c_EffectInRythm);
        yield return new WaitForSeconds(2);
        Application.backgroundLoadingPriority = ThreadPriority.High;
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(levelName);
        // Wait until the asynchronous scene fully loads
        if (asyncLoad != null)
        {
            yield return asyncLoad;
        }
    }
    public void IsLoaded()
    {
        if (loadingScreen)
        {
            loadingScreen.SetActive(false);
        }
        Destroy(gameObject);
    }
}
