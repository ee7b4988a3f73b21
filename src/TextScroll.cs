/*
 * Rotates a TextMeshPro text line by line on a timer, so its lines appear to scroll in a loop.
 * Awake splits the original text once. The coroutine started in OnEnable then rebuilds the string
 * every frequency seconds from a moving start line.
 */
using TMPro;
using System.Collections;
using System.Text;
using UnityEngine;

public class TextScroll : MonoBehaviour
{
    public TextMeshProUGUI text;
    private void Awake()
    {
        textLines = text.text.Split('\n');
        // A shift of zero or less, or one at least as large as the line count, falls back to one
        // line.
        if (shiftByLinesCount <= 0 || textLines.Length <= shiftByLinesCount)
        {
            shiftByLinesCount = 1;
        }
    }

    public float frequency = 1f; 
    public int shiftByLinesCount = 1;
    
    
    private void OnEnable()
    {
        StartCoroutine(TextAnimation());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }
    
    string[] textLines;
    int from;
    
    IEnumerator TextAnimation()
    {
        if (frequency <= 0)
        {
            frequency = 0.1f;
        }
        StringBuilder sb = new StringBuilder();
        
        while(true)
        {
            sb.Clear();
            
            yield return new WaitForSeconds(frequency);
            
            // With five lines and a shift of two, the start line runs 2, 4, 0, 2, 4.
            from += shiftByLinesCount;
            if (from >= textLines.Length)
            {
                from = 0;
            }

            for (int i = from; i < textLines.Length; i++)
            {
                sb.AppendLine(textLines[i]);
            }
            for (int i = 0; i < from; i++)
            {
                sb.AppendLine(textLines[i]);
            }
            

            text.text = sb.ToString();
        }
    }
}
