/*
 * Removes a dropped item after a delay. Once enabled, it waits destructionTimer seconds and keeps
 * waiting in steps of that length while any player is within minDistanceToPlayers. It then blinks
 * the listed objects, optionally sinks, and finally destroys or disables the object. With
 * longTimerDistruction set, the player check stops blocking once destructionLongTimer seconds have
 * passed since enabling.
 */
using System.Collections;
using UnityEngine;

public class ItemAutoDestroy : MonoBehaviour
{
    public bool onlyDisable;
    public bool checkForPlayersAround = true;
    public float minDistanceToPlayers;
    public float destructionTimer;
    private WaitForSeconds wait;
    public bool longTimerDistruction = true;
    public float destructionLongTimer = 10000f;
    private float timer;
    public float fadeTime = 1f;
    public float fadeSpeed = 0.1f;
    public GameObject[] objectsToHide;
    public bool destructionFadeDown = false;

    private void Awake()
    {
        wait = new WaitForSeconds(destructionTimer);

    }

    void OnEnable()
    {
        if (destructionTimer <= 0) destructionTimer = 0.01f;
        // This is the deadline for the player check; with the default of 10000, an item can stay
        // near players for that many seconds.
        timer = Time.time + destructionLongTimer;
        StartCoroutine(WaitForDestruction());
    }

    IEnumerator WaitForDestruction()
    {
        yield return wait;
        if (checkForPlayersAround)
            while (IsAnyPlayerAround() && (!longTimerDistruction || Time.time < timer))
            {
                yield return wait;
            }
        StartCoroutine(DestructionEnumerator());
    }

    IEnumerator DestructionEnumerator()
    {
        int x = 0;
        bool hider = false;
        // Six toggles that start hidden end visible, and they take 2.4 s at 0.4 s each.
        while (x < 6)
        {

            foreach (var o in objectsToHide){
                if (o){
                    o.SetActive(hider);
                }
            }


            hider = !hider;
            yield return new WaitForSeconds(0.4f);
            x++;
        }
        var _fadeTime = fadeTime;
        if (destructionFadeDown)
        {
            while (_fadeTime > 0)
            {
                _fadeTime -= Time.deltaTime;
                // The object moves fadeSpeed units per frame for fadeTime seconds, so the total
                // distance depends on frame rate.
                transform.Translate(-Vector3.up * fadeSpeed);
                yield return null;
            }
        }
        if (!onlyDisable)
        {
            Destroy(gameObject);
        }
        else
        {
            // Disabling instead of destroying lets OnEnable start the whole countdown again when
            // the object is reused.
            gameObject.SetActive(false);
        }
    }

    bool IsAnyPlayerAround()
    {
        if (GameRoomManager.instance)
            foreach (var player in GameRoomManager.instance.playersList)
            {
                // The comparison is strict, so a player exactly at minDistanceToPlayers does not
                // delay destruction; with no room manager, nobody counts as near.
                if (player && Vector3.Distance(player.transform.position, transform.position) < minDistanceToPlayers)
                {
                    return true;
                }
            }
        return false;
    }
}
