/*
 * CreatePath warps the agent to the local player and computes a NavMesh path to the target. It
 * raises the path corners by height, fills the LineRenderer and starts UpdateLines. UpdateLines
 * waits timeBeforeFade, shrinks the line width in steps until it nearly vanishes, then hides the
 * marker.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

//calculates the navigation path from the current position of the local player (assuming static) to the exit portal and 
//renders corresponding line
public class MapNavigationPointRenderer : MonoBehaviour
{
    /// <summary>
    /// Keeps inspector values usable: a non-positive delay falls back to 0.1 seconds and a
    /// non-positive timeBeforeFade to 1 second. A negative width falls back to 0.1, while a width
    /// of zero is allowed.
    /// </summary>
    private void OnValidate()
    {
        if (delay <= 0)
        {
            delay = 0.1f;
        }

        if (initialWidth < 0)
        {
            initialWidth = 0.1f;
        }

        if (timeBeforeFade <= 0)
        {
            timeBeforeFade = 1.0f;
        }
    }

    public Transform target;
    public LineRenderer lineRenderer;
    private Vector3[] positions;

    public float initialWidth = 0.1f;
    public float timeBeforeFade = 2f;

    public float delay;

    private WaitForSeconds wait;

    public NavMeshAgent agent;
    private NavMeshPath path;
    public float height = 2f;

    public Transform marker;

    private void OnDrawGizmos()
    {
    }

    public void CreatePath()
    {
        agent.Warp(GameRoomManager.instance.localPlayerTransform.position);
        path = new NavMeshPath();
        Vector3 targetPosition = target.position;
        // Flattens the target to the agent's y, so both ends of the path query are at the same
        // height.
        targetPosition.y = agent.transform.position.y;
        agent.CalculatePath(targetPosition, path);
        positions = new Vector3[path.corners.Length];
        for (int i = 0; i < path.corners.Length; i++)
        {
            positions[i] = path.corners[i] + Vector3.up * height;
        }

        if (positions.Length >= 2)
        {
            // Moves the first point 2 units toward the second corner, so the line and marker start
            // just ahead of the player. With fewer than two corners, nothing is shifted.
            Vector3 newPoint = positions[0] + (positions[1] - positions[0]).normalized * 2;
            positions[0] = newPoint;
        }
        if (marker && path.corners.Length >= 2)
        {
            marker.gameObject.SetActive(true);
            marker.transform.position = positions[0];
            marker.transform.LookAt(positions[1]);
        }

        // Uses the corner count as the point count, which matches the length of positions.
        lineRenderer.positionCount = path.corners.Length;
        lineRenderer.SetPositions(positions);
        lineRenderer.widthMultiplier = initialWidth;

        wait = new WaitForSeconds(delay);
        StartCoroutine(UpdateLines());
    }

    IEnumerator UpdateLines()
    {
        yield return new WaitForSeconds(timeBeforeFade);
        while (lineRenderer.widthMultiplier > 0.01f)
        {
            // Each step waits delay seconds.
            yield return wait;
            // Each step removes 10% of the current width, so starting from 0.1 it takes 22 steps
            // to drop below 0.01 (0.1 × 0.9^22 ≈ 0.0098).
            lineRenderer.widthMultiplier = Mathf.Lerp(lineRenderer.widthMultiplier, 0, 0.1f);
        }

        if (marker)
        {
            marker.gameObject.SetActive(false);
        }

        // Forces the width to exactly zero, because the lerp only approaches it.
        lineRenderer.widthMultiplier = 0;
    }
}
