/*
 * When autoScanPoints is set, Awake replaces waypoints with the AI_NavigationPoint components of
 * the direct children, in child order. Children without one, and deeper descendants, are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaypointsList : MonoBehaviour
{
	public List<AI_NavigationPoint> waypoints;
	public bool autoScanPoints;
	

	void Awake () 
	{
		if (autoScanPoints)
		{
			waypoints = new List<AI_NavigationPoint>();
			Transform[] points = new Transform[transform.childCount];

			for (int i = 0; i < points.Length; i++)
			{
				points[i] = transform.GetChild(i);
				AI_NavigationPoint wpoint = points[i].GetComponent<AI_NavigationPoint>();

				if (wpoint)
				{
					waypoints.Add(wpoint);
				}
			}
		}
	}
}
