/*
 * Shows or hides two UI dialogs, one for host migration and one for disconnection, by setting
 * their GameObjects active from a bool. An unassigned dialog is skipped, so either method can be
 * called even if only one dialog is set up.
 */
using UnityEngine;

public class AlarmMessagesUI : MonoBehaviour
{
    public GameObject DialogueObjectHostMigration;
    public GameObject DialogueObjectDisconnected;

    public void HostMigration(bool status)
    {
        if (status)
        {
            if (DialogueObjectHostMigration)
            {
                DialogueObjectHostMigration.SetActive(true);
            }
        }
        else
        {
            if (DialogueObjectHostMigration)
            {
                DialogueObjectHostMigration.SetActive(false);
            }
        }
    }
    public void Disconnected(bool status)
    {
        if (status)
        {
            if (DialogueObjectDisconnected)
            {
                DialogueObjectDisconnected.SetActive(true);
            }
        }
        else
        {
            if (DialogueObjectDisconnected)
            {
                DialogueObjectDisconnected.SetActive(false);
            }
        }
    }
}
