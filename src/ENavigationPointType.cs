/*
 * Four navigation point types; patrol is the zero default.
 */
using UnityEngine;

public enum ENavigationPointType
{
   patrol,
   cover,
   alert,
   hideout,
}
