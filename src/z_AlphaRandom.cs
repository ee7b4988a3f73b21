/*
 * Fades the alpha of an attached UI Image, or failing that a SpriteRenderer, back and forth
 * without end. Each leg picks a random target alpha, alternating between minRange and maxRange,
 * and lerps from the current color over a fixed or random duration. When a leg ends, Check starts
 * the next one from the color just reached.
 */
using UnityEngine;
using UnityEngine.UI;

public class z_AlphaRandom : MonoBehaviour
{
    /// <summary>
    /// When set, each leg lasts a random time between randomLerpTime.x and y instead of
    /// lerpDuration.
    /// </summary>
    public bool randomLerpDuration;
    private bool direction;
    private Image image;

    public Vector2 minRange = new Vector2(0, 0.5f);
    public Vector2 maxRange = new Vector2(0.5f, 1);

    public float lerpDuration = 0.5f;
    public Vector2 randomLerpTime = new Vector2(0.2f, 1);

    private float timer;
    private float currentLerpDuration;
    private Color currentColor;
    private Color targetColor;
    private SpriteRenderer sprite;

    void Awake()
    {
        image = GetComponent<Image>();
        sprite = GetComponent<SpriteRenderer>();
    }

    void OnEnable()
    {
        Check();
    }

    void Check()
    {
        // Flipping each leg alternates between the low and high ranges. Since the flag starts
        // false, the first leg fades toward minRange.
        direction = !direction;
        if (image)
        {
            currentColor = image.color;
        }
        else if (sprite)
        {
            currentColor = sprite.color;
        }

        targetColor = new Color();
        if (direction)
        {
            // Keeps the RGB of the current color and changes only its alpha.
            targetColor = new Color(currentColor.r, currentColor.g, currentColor.b, Random.Range(minRange.x, minRange.y));
        }
        else
        {
            targetColor = new Color(currentColor.r, currentColor.g, currentColor.b, Random.Range(maxRange.x, maxRange.y));
        }

        timer = 0;

        currentLerpDuration = 0;
        if (randomLerpDuration)
        {
            currentLerpDuration = Random.Range(randomLerpTime.x, randomLerpTime.y);
        }
        else
        {
            currentLerpDuration = lerpDuration;
        }
    }

    void LateUpdate()
    {
        if (timer < 1)
        {
            // timer is leg progress from 0 to 1. For example, with a 0.5 s duration at 60 fps it
            // gains about 0.033 per frame and finishes in 30 frames.
            timer += Time.deltaTime / currentLerpDuration;

            if (image)
            {
                image.color = Color.Lerp(currentColor, targetColor, timer);
            }
            else if (sprite)
            {
                sprite.color = Color.Lerp(currentColor, targetColor, timer);
            }

            if (timer >= 1)
            {
                // Check reads the color just applied as the start of the next leg, so the fade
                // continues without a jump.
                Check();
            }
        }
    }
}
