/*
 * Moves a transform back and forth along a list of points at a fixed speed, reversing at each end
 * of the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoveBetweenPoints : MonoBehaviour
{
    [SerializeField] private Transform objectToMove;
    [SerializeField] private bool moveThisObject;
    [SerializeField] private float moveSpeed;
    [SerializeField] private List<Transform> points;

    private int counter;
    private bool goBack;
    
    // Start is called before the first frame update
    void Start()
    {
        counter = 0;
        goBack = false;
        
        if (moveThisObject == true)
        {
            objectToMove = transform;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Direction flips only at the ends, so with three points the target index goes 0, 1, 2, 1,
        // 0, 1 and so on.
        if (counter == points.Count - 1)
        {
            goBack = true;
        }
        else if (counter == 0)
        {
            goBack = false;
        }
        
        // MoveTowards never overshoots, so the position lands exactly on the point and this
        // equality then holds.
        if (objectToMove.position == points[counter].position)
        {
            if (goBack == false)
            {
                counter++;
            }
            else
            {
                counter--;
            }
        }
        
        objectToMove.position = Vector3.MoveTowards(objectToMove.position, points[counter].position, moveSpeed * Time.deltaTime);
    }
}
