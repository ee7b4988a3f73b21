/*
 * Holds a reference to an Avatar for a skin object, with no behaviour.
 */
using UnityEngine;

public class PlayerSkin : MonoBehaviour
{
    public Avatar avatar; 
}
