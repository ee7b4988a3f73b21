/*
 * An empty Photon.MonoBehaviour subclass with no fields or methods of its own.
 */
using UnityEngine;

public class CharacterFightRPC : Photon.MonoBehaviour
{
}
