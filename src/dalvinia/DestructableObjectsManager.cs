/*
 * Keeps destructible objects and loot boxes in step across a Photon room. LoadDestructableObjects
 * indexes every DestructableObject and LootBoxObject under the level tiles and subscribes to their
 * events. Each local destruction or loot use is then sent to the other clients as an index into
 * those lists. InitPhoton waits until the client is in a room, makes the view's owner the server
 * for explosions, and has every other client ask the master client for objects already destroyed.
 * Because of the index scheme, every client must build the lists from the same tiles in the same
 * child order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace dalvinia
{
    public class DestructableObjectsManager : MonoBehaviour
    {
        public bool loadOnStart;
        public List<LevelTile> levelTiles;
        public List<DestructableObject> destructableObjects;
        public List<LootBoxObject> lootBoxObjects;
        [HideInInspector]
        public PhotonView m_PhotonView;
        // Start is called before the first frame update
        void Start()
        {
            if (loadOnStart)
            {
                LoadDestructableObjects();
            }
            // SomeUsageTriggered and SomeDestructableTriggered send through this view, so they
            // need it to be set here in Start first.
            m_PhotonView = GetComponent<PhotonView>();

            StartCoroutine(InitPhoton());
        }

        IEnumerator InitPhoton()
        {
            // Polls once a second by starting a fresh copy of itself until the client is connected
            // and in a room.
            yield return new WaitForSeconds(1);
            if (!PhotonNetwork.connected || !PhotonNetwork.inRoom)
            {
                StartCoroutine(InitPhoton());
            }
            else
            {
                // A non-owner hands explosion damage to the owner and requests the current
                // destroyed state once.
                if (!m_PhotonView.isMine)
                {

                    foreach (var item in destructableObjects)
                    {
                        item.isServer = false;
                    }
                    m_PhotonView.RPC("DestructablesManagerInit_RPC", PhotonTargets.MasterClient);


                }
                else if (m_PhotonView.isMine)
                {

                    foreach (var item in destructableObjects)
                    {
                        item.isServer = true;
                    }
                    StartCoroutine(StatesUpdateRare());
                }
            }
        }

        IEnumerator StatesUpdateRare()
        {
            // Only waits 0.2 seconds and restarts itself; it runs no state checks.
            yield return new WaitForSeconds(0.2f);

            StartCoroutine(StatesUpdateRare());
        }

        public void LoadDestructableObjects()
        {

            for (int i = 0; i < levelTiles.Count; i++)
            {
                if (levelTiles[i].destructableObjectsTransform)
                {
                    Transform[] transforms = new Transform[levelTiles[i].destructableObjectsTransform.childCount];
                    // Only direct children are scanned. A DestructableObject on a child takes
                    // precedence, and a LootBoxObject is looked for only when none is present.
                    // Matches are appended, so a second call duplicates entries and subscriptions.
                    for (int j = 0; j < levelTiles[i].destructableObjectsTransform.childCount; j++)
                    {
                        transforms[j] = levelTiles[i].destructableObjectsTransform.GetChild(j);
                        DestructableObject dest = transforms[j].GetComponent<DestructableObject>();
                        if (dest)
                        {
                            destructableObjects.Add(dest);
                            dest.destructionDelegate += SomeDestructableTriggered;

                        }
                        else
                        {
                            LootBoxObject lootBox = transforms[j].GetComponent<LootBoxObject>();
                            if (lootBox)
                            {
                                lootBoxObjects.Add(lootBox);
                                lootBox.usageDelegate += SomeUsageTriggered;

                            }
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Runs the same scan as LoadDestructableObjects after a 2-second delay.
        /// </summary>
        IEnumerator Waitf()
        {
            yield return  new WaitForSeconds(2);
            for (int i = 0; i < levelTiles.Count; i++)
            {
                if (levelTiles[i].destructableObjectsTransform)
                {
                    Transform[] transforms = new Transform[levelTiles[i].destructableObjectsTransform.childCount];
                    for (int j = 0; j < levelTiles[i].destructableObjectsTransform.childCount; j++)
                    {
                        transforms[j] = levelTiles[i].destructableObjectsTransform.GetChild(j);
                        DestructableObject dest = transforms[j].GetComponent<DestructableObject>();
                        if (dest)
                        {
                            destructableObjects.Add(dest);
                            dest.destructionDelegate += SomeDestructableTriggered;

                        }
                        else
                        {
                            LootBoxObject lootBox = transforms[j].GetComponent<LootBoxObject>();
                            if (lootBox)
                            {
                                lootBoxObjects.Add(lootBox);
                                lootBox.usageDelegate += SomeUsageTriggered;

                            }
                        }
                    }
                }

            }
        }

        public void SomeUsageTriggered(LootBoxObject in_LootBox)
        {
            for (int i = 0; i < lootBoxObjects.Count; i++)
            {
                // Every matching slot is sent, so a box listed twice sends two RPCs with different
                // ids.
                if (lootBoxObjects[i] == in_LootBox)
                {
                    m_PhotonView.RPC("LootBoxObjectTriggered_RPC", PhotonTargets.Others, i);
                }

            }
        }

        public void SomeDestructableTriggered(DestructableObject in_Destructable)
        {
            for (int i = 0; i < destructableObjects.Count; i++)
            {
                if (destructableObjects[i] == in_Destructable)
                {
                    // needEffects is true, so receivers play the full explosion, while their
                    // isServer being false keeps the damage area off.
                    m_PhotonView.RPC("DestructableObjectTriggered_RPC", PhotonTargets.Others, i, true);
                }

            }
        }

        bool[] FormDestructablesArray()
        {
            // One flag per list index, true for a null or zero-health entry; for example, [false,
            // true] when only the second object has fallen.
            bool[] res = new bool[destructableObjects.Count];
            for (int i = 0; i < res.Length; i++)
            {
                if (destructableObjects[i] == null || destructableObjects[i].IsDestroyed())
                {
                    res[i] = true;
                }
                else
                {
                    res[i] = false;
                }
            }
            return res;
        }

        bool AreDestructablesArraysIdentical(bool[] arrA, bool[] arrB)
        {
            // Null arrays or arrays of different lengths count as different, so lists of different
            // sizes never match.
            if (arrA == null || arrB == null || arrA.Length != arrB.Length)
            {
                return false;
            }
            for (int i = 0; i < arrA.Length; i++)
            {
                if (arrA[i] != arrB[i])
                {
                    return false;
                }

            }
            return true;
        }

        [PunRPC]
        public void DestructableObjectTriggered_RPC(int id, bool needEffects)
        {
            // Out-of-range or missing ids are ignored, which covers a receiver whose lists are
            // shorter than the sender's.
            if (id < 0 || id >= destructableObjects.Count || destructableObjects[id] == null)
            {
                return;
            }
            destructableObjects[id].DestructionTrigger(needEffects);
        }

        [PunRPC]
        public void LootBoxObjectTriggered_RPC(int id)
        {
            if (id < 0 || id >= lootBoxObjects.Count || lootBoxObjects[id] == null)
            {
                return;
            }
            lootBoxObjects[id].UsageTrigger();
        }

        [PunRPC]
        public void DestructablesManagerInit_RPC()
        {
            // Only the view's owner answers. It sends each destroyed index with needEffects false,
            // so the joining client shows wrecks without explosions. The RPC goes to all other
            // clients; for those already holding a wreck, DestructionTrigger just zeroes health
            // again.
            if (m_PhotonView.isMine)
            {
                for (int i = 0; i < destructableObjects.Count; i++)
                {
                    // Uses the destroyed flag, so objects whose health was zeroed while inactive
                    // are not sent.
                    if (destructableObjects[i].destroyed)
                    {
                        m_PhotonView.RPC("DestructableObjectTriggered_RPC", PhotonTargets.Others, i, false);
                    }

                }
            }
        }
    }

}
