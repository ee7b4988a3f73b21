/*
 * Tells the room manager the defence objective died when TookDamage finds health at or below zero.
 */
using dalvinia;
using UnityEngine;
using UnityEngine.Events;

public class DefenceTargetDeath : MonoBehaviour
{
    public LivingForm livingForm;

    public void TookDamage()
    {
        if (livingForm.health <= 0)
        {
            GameRoomManager.instance.DefanceObjectiveDead();
        }
    }

}
