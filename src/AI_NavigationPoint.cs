/*
 * Marker point used by AI for navigation, cover and alerts. On start it moves itself to layer 21
 * and, if flagged, adds cover points to the room's global list. Two checks test players with
 * linecasts against the Navigation layer: one asks whether the point shields from every exposed
 * player, the other whether any player has an open line to it. The gizmo draws a vertical post,
 * forward rays and a sphere for placement in the editor.
 */
using System.Collections.Generic;
using UnityEngine;

public class AI_NavigationPoint : MonoBehaviour
{
    public ENavigationPointType pointType;
    public Color debugColor;
    public AI_AlertConsole alertConsole;
    [Header("Debug info:")]
    public GameObject capturedBy;

    public bool needGlobalRegistration = true;

    private void Start()
    {
        // Layer 21 is the "ScriptEvents" layer, where the characters and alerts look for the points.
        gameObject.layer = 21;// "ScriptEvents";
        if (needGlobalRegistration)
        {
            // Only cover points are registered; other point types stay local.
            if (GameRoomManager.instance && pointType == ENavigationPointType.cover)
            {
                GameRoomManager.instance.aiNavCoverPoints.Add(this);
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = debugColor;
        Vector3 direction = transform.TransformDirection(Vector3.forward) * 3f;
        Gizmos.DrawRay(transform.position + Vector3.up * 2.2f, direction);
        Gizmos.DrawRay(transform.position + Vector3.up * 2.22f, direction);
        Gizmos.DrawRay(transform.position + Vector3.up * 2.24f, direction);

        Gizmos.DrawRay(transform.position, Vector3.up * 2.24f);
        Gizmos.DrawRay(transform.position, direction);
        Gizmos.DrawSphere(transform.position + Vector3.up * 1f, 1.2f);
    }

    /// <summary>
    /// A player counts only when the linecast at 1.8 units height hits nothing on the Navigation
    /// layer; such a player breaks protection if it lies more than 25 degrees off the point's
    /// forward. Example: an exposed player 40 degrees to the side gives false, one 10 degrees ahead
    /// does not. With no players the result is true.
    /// </summary>
    public bool CheckProtectionFromPlayers()
    {
        if (!GameRoomManager.instance)
        {
            return false;
        }
        Vector3 direction;

        LayerMask lineCastMask = LayerMask.GetMask("Navigation");

        List<GameObject> players = GameRoomManager.instance.playersList;
        RaycastHit hit;
        // Stays true unless some exposed player falls outside the forward cone.
        bool fAll = true;
        foreach (GameObject candidate in players)
        {
            if (!candidate)
                continue;

            direction = candidate.transform.position - transform.position;
            direction.Normalize();
            Debug.DrawLine(candidate.transform.position + Vector3.up * 1.8f, transform.position + Vector3.up * 1.8f, Color.red);

            if (!Physics.Linecast(candidate.transform.position + Vector3.up * 1.8f
                , transform.position + Vector3.up * 1.8f, out hit, lineCastMask))
            {
                if (Vector3.Angle(direction, transform.forward.normalized) > 25.0f)
                {
                    fAll = false;
                }
            }
        }

        if (fAll)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true at the first player with a clear linecast at 3 units height, regardless of
    /// facing; false when there is none or no room manager.
    /// </summary>
    public bool CheckAttackAngleOnPlayers()
    {
        if (!GameRoomManager.instance)
        {
            return false;
        }

        
        Vector3 direction;

        LayerMask lineCastMask = LayerMask.GetMask("Navigation");

        List<GameObject> players = GameRoomManager.instance.playersList;
        RaycastHit hit;
        foreach (GameObject candidate in players)
        {
            if (!candidate)
                continue;

            direction = candidate.transform.position - transform.position;
            direction.Normalize();

            Debug.DrawLine(candidate.transform.position + Vector3.up * 3.0f, transform.position + Vector3.up * 3.0f, Color.blue);

            if (!Physics.Linecast(candidate.transform.position + Vector3.up * 3.0f
                , transform.position + Vector3.up * 3.0f, out hit, lineCastMask))
            {
                return true;
            }
        }

        return false;
    }
}
