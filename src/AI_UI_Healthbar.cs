/*
 * Resizes health and shield bar RectTransforms in proportion to current over maximum and writes
 * the values, rounded to whole numbers, to optional text labels. Awake stores each bar's starting
 * size as its full size. With smallBar set, the width field is the full width instead and the bar
 * keeps its current height.
 */
using UnityEngine;
using UnityEngine.UI;

public class AI_UI_Healthbar : MonoBehaviour
{
    public Text uiTextShields;
    public Text uiTextHealth;

    public RectTransform uiEnemyShieldsBar;
    public RectTransform uiEnemyHealthBar;

    private Vector2 sizer;
    private Vector2 baseDeltaH;
    private Vector2 baseDeltaS;

    public bool smallBar;

	public float width = 1;
	
    private void Awake()
    {
        baseDeltaH = uiEnemyHealthBar.sizeDelta;
        // Without a shield bar, the health bar's starting size is used as the shield reference.
        if(uiEnemyShieldsBar)
            baseDeltaS = uiEnemyShieldsBar.sizeDelta;
        else
            baseDeltaS = baseDeltaH;
    }

    public void SetHealth(float healthCurrent, float healthMaximum)
    {
        // Width is the reference width scaled by current over maximum: base width 200, maximum 100
        // and current 25 give 50.
        if (!smallBar)
            sizer.x = baseDeltaH.x / healthMaximum * healthCurrent;
        else
            sizer.x = width / healthMaximum * healthCurrent;

        if (!smallBar)
            sizer.y = baseDeltaH.y;
        else
            sizer.y = uiEnemyHealthBar.sizeDelta.y;

        uiEnemyHealthBar.sizeDelta = sizer;

        if (uiTextHealth)
        {
            // Health at or below zero shows DEAD instead of a number.
            if (healthCurrent > 0)
            {
                uiTextHealth.text = healthCurrent.ToString("F0");
            }
            else
                uiTextHealth.text = "DEAD";
        }
    }

    public void SetShields(float shieldsCurrent, float shieldsMaximum)
    {
        if (!smallBar)
            sizer.x = baseDeltaS.x / shieldsMaximum * shieldsCurrent;
        else
            sizer.x = width / shieldsMaximum * shieldsCurrent;

        if (!smallBar)
            sizer.y = baseDeltaS.y;
        else
            sizer.y = uiEnemyShieldsBar.sizeDelta.y;

        uiEnemyShieldsBar.sizeDelta = sizer;

        if (uiTextShields)
        {
            uiTextShields.text = shieldsCurrent.ToString("F0");
        }
    }
}
