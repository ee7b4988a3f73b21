using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// Tracks active touches and calls each registered callback once when its touch ends or disappears.
/// </summary>
public class TouchHelper : MonoBehaviour
{
    [Header("singleton, we can ask it to remember & forget touches")]
    static TouchHelper _instance;


    public List<TouchInfo> _mostRecentTouchIDs = new List<TouchInfo>(); //So that we can update ALL information at once (doesn't strictly need to be a list)
    Dictionary<int, TouchInfoArg_FunctionPointer> _touchID_to_onTouchEndCallback = new Dictionary<int, TouchInfoArg_FunctionPointer>(); //For each touch, a list of functions to call whenever the touch ends


	//
    //					------------------    public ------------------
    //
    public static TouchHelper instance{get{return _instance;}}
	

	
    //
    //					------------------    MonoBehaviour ------------------
    //
    void Start() 
	{
        // A duplicate keeps its GameObject and removes only this component. The check is in Start,
        // so instance is null for anything asking during Awake.
        if(_instance != null)
        {
            Destroy(this);
            return;
        }
        _instance = this;      
	}
	
	public TouchInfo getCurrent_TouchInfo_forTouch(int touchID)
    {
        return _mostRecentTouchIDs.FirstOrDefault( t => t.touchID == touchID );
    }

    public void callback_forWhenTouchEnded(TouchInfoArg_FunctionPointer toCall, int whenThisTouchEnded)
    {
        // Callbacks are merged into one multicast delegate per touch id.
        if(!_touchID_to_onTouchEndCallback.ContainsKey(whenThisTouchEnded))
        {
            _touchID_to_onTouchEndCallback[whenThisTouchEnded] = toCall;
        }
        else
        {
            var functionPointers = _touchID_to_onTouchEndCallback[whenThisTouchEnded].GetInvocationList();
            // A delegate already present in the invocation list is not added again, so repeated
            // pointer-downs do not multiply end callbacks.
            if(functionPointers.Contains(toCall)) //we have already added it, don't add it again
                return;

            _touchID_to_onTouchEndCallback[whenThisTouchEnded] = (_touchID_to_onTouchEndCallback[whenThisTouchEnded] + toCall);
        }
    }
	

    //
    //					------------------    Update() and Everything it Calls ------------------
    //
	void Update() 
	{
        // Ended touches are removed and their callbacks fired before positions are updated.
        RefreshMostRecentTouches();
        UpdateExistingTouches();
	}
	
	void RefreshMostRecentTouches()
    {
        //Should we ditch a recording?
        List<TouchInfo> shouldRemove = null;
        foreach(var cachedInfo in _mostRecentTouchIDs)
        {
            // Removals are collected first because the list cannot change while it is being
            // enumerated.
            if(isShouldDestroy_TouchInfo(cachedInfo))
            {
                shouldRemove = shouldRemove ?? new List<TouchInfo>();
                shouldRemove.Add(cachedInfo);
            }
        }

        if(shouldRemove != null)
            for(int i = 0; i <shouldRemove.Count; i++)
            {
                TouchInfo cur = shouldRemove[i];
                _mostRecentTouchIDs.Remove(cur);

                if(_touchID_to_onTouchEndCallback.ContainsKey(cur.touchID))
                {
                    // The callback runs once and is then removed, so a reused finger id starts
                    // with no callbacks.
                    _touchID_to_onTouchEndCallback[cur.touchID]( cur );
                    _touchID_to_onTouchEndCallback.Remove(cur.touchID);
                }
            }


        //Should we add a recording?
        for(int i = 0; i < Input.touchCount; i++)
        {
            Touch t = Input.touches[i];

            // A touch that starts and ends in the same frame is never recorded.
            if(t.phase == TouchPhase.Ended   ||   t.phase == TouchPhase.Canceled)
                continue;

            //If we already recorded their start, then don't add it again
            if(_mostRecentTouchIDs.Any( tInfo => tInfo.touchID == t.fingerId ))
                continue;

            //add this touch that we didn't have yet
            TouchInfo brandNew = new TouchInfo(t.fingerId, t.position);
            _mostRecentTouchIDs.Add(brandNew);
        }


        // Right and middle mouse buttons are recorded under ids -2 and -3. isShouldDestroy finds
        // no real touch with those ids, so these entries are dropped on the next frame.
        if(Input.GetMouseButtonDown(1))
        {
            //add this touch that we didn't have yet
            TouchInfo brandNew = new TouchInfo(-2, Input.mousePosition);
            _mostRecentTouchIDs.Add(brandNew);
        }
        if(Input.GetMouseButtonDown(2))
        {
            //add this touch that we didn't have yet
            TouchInfo brandNew = new TouchInfo(-3, Input.mousePosition);
            _mostRecentTouchIDs.Add(brandNew);
        }

    }
    /// <summary>
    /// True when no live touch in this frame has this id; touches that Ended or were Canceled count
    /// as gone.
    /// </summary>
    bool isShouldDestroy_TouchInfo(TouchInfo touchInfo)
    {
        foreach(Touch t in Input.touches)
        {
            if(t.fingerId != touchInfo.touchID)
                continue;

            if(t.phase == TouchPhase.Ended   ||   t.phase == TouchPhase.Canceled)
                continue;

            return false;
        }

        //It wasn't found
        return true;
    }
	void UpdateExistingTouches()
    {
        for(int i = 0; i < _mostRecentTouchIDs.Count; i++)
        {
            TouchInfo touchInfo = _mostRecentTouchIDs[i];
            // The mouse entries (-2, -3) have no touch, so only ids with a touch this frame move.
            if (!Input.touches.Any( t => t.fingerId == touchInfo.touchID )) continue;
            Vector2 mostRecentPos = Input.touches.First( t => t.fingerId == touchInfo.touchID ).position;

            // Adds the path length in screen widths; a 540 px move on a 1080 px wide screen adds
            // 0.5.
            touchInfo.totalMovedDist_rel_screenWidth += Vector2.Distance(touchInfo.mostRecent_pixelPos, mostRecentPos) / Screen.width;
            touchInfo.mostRecent_pixelPos = mostRecentPos;
        }
    }
}
    
    public class TouchInfo
    {
        public Vector2 start_pixelPos;
        public Vector2 mostRecent_pixelPos;
        public float recentMinStartPos_inchesMoved {get{return (mostRecent_pixelPos - start_pixelPos).magnitude / Screen.dpi; } } //how far in INCHES has this touch moved? (screen resolution adjusted)
        public float totalMovedDist_rel_screenWidth; //the total distance integrated over time that the point moved. virtualizsed w.r.t. screen width. (floating statement: 1.0 = screen width)
	
        public int touchID = -9999;
        /// <summary>
        /// Recorded when the object is created, so it is the frame time at which the touch was
        /// first seen.
        /// </summary>
        public float startTime_unscaled = Time.unscaledTime;
	
        public TouchInfo(int touchID, Vector2 mostRecentPos)
        {
            this.touchID = touchID;
            start_pixelPos = mostRecent_pixelPos = mostRecentPos;
        }
    }
