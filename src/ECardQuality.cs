/*
 * Five card quality values, declared from common up to special.
 */
using UnityEngine;

public enum ECardQuality
{
   common,
   uncommod,
   rare,
   ultrarare,
   special,
}
