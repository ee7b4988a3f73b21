/*
 * Shows one floating damage or message number. Each time the object is enabled, it disables itself
 * again after the length of the current animation clip. In between, the SetText overloads fill in
 * the text, color, scale and type icon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FloatingText : MonoBehaviour
{

    public Animator animator;
    public Image typeIcon;
    public Sprite[] icons;
    public TextMeshProUGUI damageText;
    public Color colorCrit;
    public Color colorWhite;
    public Color colorToxin;
    public Color colorCryo;
    public Color colorFire;
    void Start()
    {
        AnimatorClipInfo[] clipInfo = animator.GetCurrentAnimatorClipInfo(0);

        // Replaces the inspector reference with the TextMeshProUGUI on the animator's own object,
        // so the text must live on that object.
        damageText = animator.GetComponent<TextMeshProUGUI>();

    }

    private void OnEnable()
    {
        StartCoroutine(AutoDisable());
    }

    IEnumerator AutoDisable()
    {
        // Reads the current clip of layer 0, so at least one clip must be playing when the object
        // is enabled.
        AnimatorClipInfo[] clipinfo = animator.GetCurrentAnimatorClipInfo(0);
        // The wait uses the clip's own length and ignores animator.speed: at speed 1.5, a 1-second
        // clip finishes after about 0.67 s, yet the object stays up for the full second.
        yield return new WaitForSeconds(clipinfo[0].clip.length);
        this.gameObject.SetActive(false);
    }

    public void SetText(string text)
    {
        // Defaults to white. Both plain overloads hide the type icon and leave the scale and
        // animator speed as they were.
        SetText(text, Color.white);
    }

    public void SetText(string text, Color col)
    {
        typeIcon.gameObject.SetActive(false);
        damageText.text = text;
        damageText.color = col;
    }

    public void SetText(string text, dalvinia.EDamageType damageType, bool critHappened = false)
    {
        damageText.text = text;
        animator.speed = Random.Range(0.8f, 1.5f);
        // The icon object is hidden here, and the code below only sets its sprite and color, so it
        // stays hidden unless other code shows it.
        typeIcon.gameObject.SetActive(false);
        // Critical hits are drawn at twice the normal scale (1.6 against 0.8), and the crit color
        // replaces the type color in every branch below.
        if (!critHappened)
        {
            damageText.rectTransform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        }
        else
        {
            damageText.rectTransform.localScale = new Vector3(1.6f, 1.6f, 1.6f);
        }
        // Sprite slots are pin 0, slash 1, cryotic 2, fire 3 and poison 4, so icons needs at least
        // five entries. Any other damage type keeps whatever color the text had before.
        if (damageType == dalvinia.EDamageType.pin)
        {
            typeIcon.sprite = icons[0];
            if (!critHappened)
            {
                damageText.color = colorWhite;
                typeIcon.color = colorWhite;
            }

            else
            {
                damageText.color = colorCrit;
                typeIcon.color = colorCrit;
            }
        }
        if (damageType == dalvinia.EDamageType.slash)
        {
            typeIcon.sprite = icons[1];
            if (!critHappened)
            {
                damageText.color = colorWhite;
                typeIcon.color = colorWhite;
            }

            else
            {
                damageText.color = colorCrit;
                typeIcon.color = colorCrit;
            }
        }
        if (damageType == dalvinia.EDamageType.cryotic)
        {
            typeIcon.sprite = icons[2];
            if (!critHappened)
            {
                damageText.color = colorCryo;
                typeIcon.color = colorCryo;
            }

            else
            {
                damageText.color = colorCrit;
                typeIcon.color = colorCrit;
            }
        }
        if (damageType == dalvinia.EDamageType.fire)
        {
            typeIcon.sprite = icons[3];
            if (!critHappened)
            {
                damageText.color = colorFire;
                typeIcon.color = colorFire;
            }

            else
            {
                damageText.color = colorCrit;
                typeIcon.color = colorCrit;
            }
        }
        if (damageType == dalvinia.EDamageType.poison)
        {
            typeIcon.sprite = icons[4];
            if (!critHappened)
            {
                damageText.color = colorToxin;
                typeIcon.color = colorToxin;
            }

            else
            {
                damageText.color = colorCrit;
                typeIcon.color = colorCrit;
            }
        }
    }


}
