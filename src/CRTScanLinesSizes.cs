/*
 * Each member's underlying value is its size, so casting to int yields 32 through 1024.
 */
using UnityEngine;

public enum CRTScanLinesSizes
{
   S32 = 32,
   S64 = 64,
   S128 = 128,
   S256 = 256,
   S512 = 512,
   S1024 = 1024,
}
