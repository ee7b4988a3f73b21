/*
 * Keeps console alert states matching across a Photon room. After waiting until connected and in a
 * room, the owning client sends an array of alerted flags to the others every two seconds, while a
 * non-owner asks the master client for an immediate snapshot. Receivers start or stop each console
 * so its state matches the sender's flag at the same list index.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class AI_InteractiveObjectsManager : MonoBehaviour
{
    [HideInInspector]
    public PhotonView m_PhotonView;

    /// <summary>
    /// List index is a console's identity in sync messages, so every client must register consoles
    /// in the same order.
    /// </summary>
    public List<AI_AlertConsole> consoles;

    private void Start()
    {
        m_PhotonView = GetComponent<PhotonView>();
        StartCoroutine(InitPhoton());
    }

    public void AddAlert(AI_AlertConsole con)
    {
        consoles.Add(con);
    }

    IEnumerator InitPhoton()
    {
        yield return new WaitForSeconds(1.0f);
        // Retries every second until the client is connected and in a room.
        if (PhotonNetwork.connected == false || PhotonNetwork.inRoom == false)
        {
            StartCoroutine(InitPhoton());
        }
        else
        if (m_PhotonView.isMine == false)
        {
            Debug.Log("Spawner cycle not started. We are client.");
            Debug.Log("Asking for help from spawner on server.");
            m_PhotonView.RPC("AI_InteractiveObjectsManagerInit_RPC", PhotonTargets.MasterClient);
        }
        else
        if (m_PhotonView.isMine == true)
        {
            Debug.Log("Spawner cycle started on server.");
            StartCoroutine(StatesUpdate());
        }
    }

    IEnumerator StatesUpdate()
    {
        yield return new WaitForSeconds(2.0f);
        CollectAndSendClientsStateData();
        StartCoroutine(StatesUpdate());
    }
    
    void CollectAndSendClientsStateData()
    {
        if(!m_PhotonView.isMine)
        {
            return;
        }

        // Missing or destroyed consoles are sent as false so the array stays aligned with list
        // indices.
        bool[] consolesAlerted = new bool[consoles.Count];

        for(int i = 0; i < consoles.Count; i++)
        {
            if (consoles[i])
            {
                consolesAlerted[i] = consoles[i].isAlerted;
            }
            else
            {
                consolesAlerted[i] = false;
            }
        }

        m_PhotonView.RPC("AI_InteractiveObjectsManagerSyncData_RPC", PhotonTargets.Others, consolesAlerted);
    }

    [PunRPC]
    public void AI_InteractiveObjectsManagerSyncData_RPC(bool[] consolesAlerted)
    {
        // Stops at the shorter of the two lengths; only a change of state triggers AlertStart or
        // AlertStop, so an already alerted console keeps its running scan loop.
        for (int i = 0; i < consolesAlerted.Length && i < consoles.Count; i++)
        {
            if (consoles[i] && consoles[i].isAlerted == false && consolesAlerted[i] == true)
            {
                consoles[i].AlertStart();
            }
            else
            if (consoles[i] && consoles[i].isAlerted == true && consolesAlerted[i] == false)
            {
                consoles[i].AlertStop();
            }
        }
    }

    [PunRPC]
    public void AI_InteractiveObjectsManagerInit_RPC()
    {
        // Only the owner answers, sending the current flags to all other clients.
        if (!m_PhotonView || !m_PhotonView.isMine)
        {
            return;
        }

        CollectAndSendClientsStateData();
    }
}
