/*
 * Delegate taking one TouchInfo argument and returning nothing.
 */
using UnityEngine;

public delegate void TouchInfoArg_FunctionPointer(TouchInfo touchInfo);
