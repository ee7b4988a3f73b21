/*
 * Inspector property attribute carrying one GameObject, stored read-only at construction.
 */
using UnityEngine;

public class NamedArrayAttribute : PropertyAttribute
{
    public readonly GameObject gobject;
    public NamedArrayAttribute(GameObject gobject)
    {
        this.gobject = gobject;
    }
}
