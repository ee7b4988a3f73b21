/*
 * Passes attack start and end calls to the player and AI weapon components, and during the
 * animator's IK pass pins the hands to the AI's current weapon grips. Each call goes only to the
 * components that are present.
 */
using dalvinia;
using UnityEngine;

public class AnimationMeleeWeapons : MonoBehaviour
{
	public CharacterWeapons characterWeapons;
	public AI_Weapons aiWeapons;
	
	// Use this for initialization
	void Start ()
	{
		// References left empty in the Inspector are looked up on this GameObject, and a component
		// that is not there stays null.
		if (!characterWeapons)
			characterWeapons = GetComponent<CharacterWeapons>();

		if (!aiWeapons)
			aiWeapons = GetComponent<AI_Weapons>();
	}

	public void AttackStarted()
	{
		if(characterWeapons)
		characterWeapons.AttackStarted();
		
		if(aiWeapons)
			aiWeapons.AttackStarted();
	}

	public void AttackEnded()
	{
		if(characterWeapons)
		characterWeapons.AttackEnded();
		
		if(aiWeapons)
			aiWeapons.AttackEnded();
	}

	void OnAnimatorIK(int layerIndex)
	{
		if (!aiWeapons || !aiWeapons.ikIsEnabled)
			return;
			aiWeapons.animatorInfo = aiWeapons.animator.GetCurrentAnimatorStateInfo(0);
			// IK uses the state of layer 0, whatever layerIndex Unity passes, and is skipped while
			// that state is tagged Slide or KnockDown.
			if(!aiWeapons.animatorInfo.IsTag("Slide") && !aiWeapons.animatorInfo.IsTag("KnockDown"))
				{
					if(aiWeapons.GetCurrentWeapon())
						{
							if(aiWeapons.GetCurrentWeapon().leftHandIK) {
								aiWeapons.animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1f);
								aiWeapons.animator.SetIKPosition(AvatarIKGoal.LeftHand, aiWeapons.GetCurrentWeapon().leftHandIK.position);
							}
							        
							if(aiWeapons.GetCurrentWeapon().rightHandIK) {
								aiWeapons.animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1f);
								aiWeapons.animator.SetIKPosition(AvatarIKGoal.RightHand, aiWeapons.GetCurrentWeapon().rightHandIK.position);
							}        
						}
				}
	}
}
