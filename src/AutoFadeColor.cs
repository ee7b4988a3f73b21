/*
 * Each time the object is enabled, this restores the material's starting _Color, waits timerStart
 * seconds, then fades alpha to zero over timerFade seconds. If deactivate is set, it then disables
 * the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoFadeColor : MonoBehaviour
{
    public Renderer rend;
    public float timerStart;
    public float timerFade;
    private Color baseColor;
    public bool deactivate = true;

    void Awake()
    {
        baseColor = rend.material.GetColor("_Color");
    }

    void OnEnable()
    {
        rend.material.SetColor("_Color", baseColor);
        StartCoroutine(AutoHider());
    }

    IEnumerator AutoHider()
    {
        float _timer = timerFade;
        Color _baseColor = baseColor;
        yield return new WaitForSeconds(timerStart);
        while (_timer > 0)
        {
            _timer -= Time.deltaTime;
            // Alpha is the fraction of the fade still left: with timerFade 2 and 0.5 s elapsed it
            // is 0.75.
            _baseColor.a = _timer / timerFade;
            rend.material.SetColor("_Color", _baseColor);
            yield return null;
        }

        if(deactivate)
            gameObject.SetActive(false);
    }
}
