/*
 * Nineteen AI states; each _SwordMan member is a distinct value, separate from the plain state of
 * the same name.
 */
using UnityEngine;

public enum EAI_States
{
   AttackStanding,
   ChaseState,
   FightFromCover,
   PatrolChaser,
   RunAwayState,
   RunToCover,
   _Remain,
   ChangingPosition,
   RunToAlert,
   StealthRun,
   UseAlert,
   UsingSpecialSkill,
   AttackStanding_SwordMan,
   ChangingPosition_SwordMan,
   ChaseState_SwordMan,
   PatrolChaser_SwordMan,
   RunAwayState_SwordMan,
   StealthRun_SwordMan,
   UsingSpecialSkill_SwordMan
}
