/*
 * Two level generator types; random is the zero default.
 */
using UnityEngine;

public enum ELevelGeneratorType
{
   random,
   coridor,
}
