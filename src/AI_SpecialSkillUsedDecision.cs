/*
 * Returns true once the controller's special skill has both started and completed; returns false
 * when there is no special skill.
 */
using UnityEngine;
using dalvinia;

[CreateAssetMenuAttribute(menuName = "PluggableAI/Desitions/Special Skill Used")]
public class AI_SpecialSkillUsedDecision : AI_Decision
{
    public override bool Decide(AI_StateController controller)
    {
        return SkillUsed(controller);
    }

    public bool SkillUsed(AI_StateController controller)
    {
        if (controller.specialSkill && controller.specialSkill.skillCompleted && controller.specialSkill.skillStarted)
        {
            return true;
        }

        return false;
    }

}
