/*
 * Positions a UI marker image that guides the local player toward mapMarkerObject. Each enable
 * starts a coroutine that, every 0.2 seconds, reads the target and player positions and picks a
 * screen position for the image. Within distance, it uses the projected target clamped inside the
 * screen; farther away, it uses an edge position in the target's screen direction. With
 * drawAroundMinimap and a minimap rect, it uses a spot from the map camera scaled into the minimap
 * instead. An optional arrow is rotated toward the target and hidden within 7 units; without a
 * target or player, the image is moved off screen.
 */
using System.Collections;
using dalvinia;
using UnityEngine;
using UnityEngine.UI;

namespace dalvinia
{
    public class MapMarker : MonoBehaviour
    {
        public Image mapMarkerImage;
        public GameObject mapMarkerInsideObject;
        public GameObject mapMarkerObject;
        public RectTransform arrow;
        GameObject arrowObject;
        public RectTransform minimapRect;
        public bool drawAroundMinimap;

        private Vector3 markerPosition;
        private Vector3 vec;
        private float x;
        private float y;

        /// <summary>
        /// A single cached wait object, reused by every loop iteration.
        /// </summary>
        WaitForSeconds shortWait = new WaitForSeconds(0.2f);

        /// <summary>
        /// World-space radius within which the target is projected directly; beyond it, an edge
        /// direction is used instead.
        /// </summary>
        public float distance = 12;

        /// <summary>
        /// Width of the ring just inside distance where drawOnlyOutside combined with
        /// butDrawAtSomeInner still shows the projected marker.
        /// </summary>
        public float innerDist = 4;

        public float _r = 130f;
        /// <summary>
        /// Size of the minimap in UI units; map camera screen points are scaled by mapRealSize /
        /// 256.
        /// </summary>
        public float mapRealSize = 150f;
        public bool useLocalPosition = true;

        void OnEnable()
        {
            if (arrow)
                arrowObject = arrow.gameObject;

            if (mapMarkerInsideObject)
                mapMarkerInsideObject.SetActive(false);


             // Unity stops this coroutine when the object is disabled, and each new enable starts
             // a fresh loop.
             StartCoroutine(CoroutinedUpdate());
            if (!GameRoomManager.instance.playerMapCamera)
            {
                Debug.LogError("Need to setup playerMapCamera");
            }
        }

        private IEnumerator CoroutinedUpdate()
        {
            yield return shortWait;
            // The last known positions persist between iterations, so a briefly missing object
            // keeps its previous position.
            Vector3 mapMarkerObjectTransformPosition = Vector3.zero;
            Vector3 localPlayerObjectTransformPosition = Vector3.zero;
            // Camera.main is read once, after the first wait, and reused for the whole loop.
            Camera mainCamera = Camera.main;
            while (true)
            {
                yield return shortWait;

                if (mapMarkerObject)
                {
                    mapMarkerObjectTransformPosition = mapMarkerObject.transform.position;
                }
                if (GameRoomManager.instance.localPlayerObject)
                {
                    localPlayerObjectTransformPosition = GameRoomManager.instance.localPlayerObject.transform.position;
                }
                
                if (mapMarkerObject && GameRoomManager.instance && GameRoomManager.instance.players.Count > 0 &&
                    GameRoomManager.instance.localPlayerObject)
                {
                    if (!drawAroundMinimap || !minimapRect)
                    {
                        if (Vector3.Distance(mapMarkerObjectTransformPosition, localPlayerObjectTransformPosition) < distance)
                        {
                            // && binds tighter than ||, so the target is projected when
                            // drawOnlyOutside is off, or when butDrawAtSomeInner is on and the
                            // target lies within innerDist of the distance boundary. Otherwise the
                            // marker goes 1000 units up, off screen. With distance 12 and
                            // innerDist 4, that ring runs from 8 to 12.
                            if (!drawOnlyOutside || butDrawAtSomeInner && Vector3.Distance(mapMarkerObjectTransformPosition, localPlayerObjectTransformPosition) > distance - innerDist)
                            {
                                markerPosition = mainCamera.WorldToScreenPoint(mapMarkerObjectTransformPosition);

                                // Keeps the point 50 pixels inside any screen edge it has passed.
                                if (markerPosition.x > Screen.width)
                                {
                                    markerPosition.x = Screen.width - 50;
                                }

                                if (markerPosition.x < 0)
                                    markerPosition.x = 50;

                                if (markerPosition.y > Screen.height)
                                {
                                    markerPosition.y = Screen.height - 50;
                                }

                                if (markerPosition.y < 0)
                                {
                                    markerPosition.y = 50;
                                }
                            }
                            else
                            {
                                markerPosition = Vector3.up * 1000;
                            }
                        }
                        else
                        {
                            // Normalizes the screen-space vector from player to target, rotates it
                            // 45 degrees about the y axis and maps it around the screen centre.
                            // For example, a vec.x of 0.6 on a 1920-wide screen gives 2112, which
                            // is then clamped to 1870.
                            vec = Quaternion.Euler(0, 45, 0) * (Vector3.Normalize(
                                      (-mainCamera.WorldToScreenPoint(localPlayerObjectTransformPosition)) +
                                      mainCamera.WorldToScreenPoint(mapMarkerObjectTransformPosition)));
                            x = (vec.x * Screen.width) + Screen.width / 2f;
                            if (x > Screen.width)
                                x = Screen.width - 50;
                            if (x < 0)
                                x = 50;

                            y = (vec.y * Screen.height) + Screen.height / 2f;
                            // Only in-range y values are shifted down 50 pixels; out-of-range
                            // values are clamped 50 pixels inside the screen.
                            if (y > Screen.height)
                                y = Screen.height - 50;
                            else if (y < 0)
                                y = 50;
                            else
                                y = y - 50;

                            

                            markerPosition.Set(x,y,0);
                        }
                    }
                    else
                    {
                        // Scales the map camera projection by mapRealSize / 256. With the default
                        // 150, a point at 128,128 becomes 75,75 before being clamped to
                        // 0..mapRealSize.
                        markerPosition = GameRoomManager.instance.playerMapCamera
                            .WorldToScreenPoint(mapMarkerObjectTransformPosition);

                        markerPosition.x *= mapRealSize / 256;
                        markerPosition.y *= mapRealSize / 256;


                        if (markerPosition.x > mapRealSize)
                            markerPosition.x = mapRealSize;
                        if (markerPosition.y > mapRealSize)
                            markerPosition.y = mapRealSize;
                        if (markerPosition.x < 0)
                            markerPosition.x = 0;
                        if (markerPosition.y < 0)
                            markerPosition.y = 0;
                        
                        
                        // Drops the depth so the UI position sits on the canvas plane.
                        markerPosition.z = 0;

                        if (mapMarkerInsideObject)
                        {
                            mapMarkerInsideObject.SetActive(false);
                        }
                    }

                    if (arrow)
                    {
                        float dist = Vector3.Distance(mapMarkerObjectTransformPosition,
                            GameRoomManager.instance.localPlayerObject.transform.position);
                        // Hides the arrow when the target is within 7 units of the player.
                        if (dist<7)
                        {
                           arrow.gameObject.SetActive(false);
                        }
                        else
                        {
                            arrow.gameObject.SetActive(true);
                        }

                        // Negates the signed angle around world up from forward to the direction
                        // of the target. A target along +x gives -90, so with the default _r of
                        // 130 the arrow's z rotation is 40.
                        float angle = -Vector3.SignedAngle(Vector3.forward,
                            (mapMarkerObjectTransformPosition - GameRoomManager.instance.localPlayerObject.transform.position).normalized,
                            Vector3.up);


                        arrow.eulerAngles = new Vector3(0f, 0f, _r + angle);
                    }

                    // useLocalPosition places the image relative to its parent; otherwise the
                    // computed point is applied as a world position.
                    if (useLocalPosition)
                    {
                        mapMarkerImage.rectTransform.localPosition = markerPosition;
                    }
                    else
                    {
                        mapMarkerImage.rectTransform.position = markerPosition;
                    }
                }
                else
                {
                    // Parks the image 1000 units up rather than disabling it, so it reappears at
                    // the next update once both the target and the player exist.
                    mapMarkerImage.rectTransform.position = Vector3.up * 1000;
                }
            }
        }

        /// <summary>
        /// drawOnlyOutside hides the directly projected marker inside distance, and
        /// butDrawAtSomeInner re-allows it within innerDist of that boundary.
        /// </summary>
        public bool drawOnlyOutside;
        public bool butDrawAtSomeInner;
    }
}
