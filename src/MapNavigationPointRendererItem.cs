/*
 * Serializable holder for a single Map_NavigationPoint reference.
 */
using UnityEngine;

[System.Serializable]
public class MapNavigationPointRendererItem
{
    public Map_NavigationPoint point;
}
