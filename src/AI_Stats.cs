/*
 * Asset grouping an enemy's tuning numbers for durability, bravery, sight, attack distance,
 * movement and rotation speed and stopping distance, so enemies given one asset share them.
 */
using UnityEngine;

[CreateAssetMenu (menuName = "PluggableAI/EnemyStats")]
public class AI_Stats : ScriptableObject
{
	public float health;

	public float shields;

	public float bravery = 100;

    public float viewDistance;

    public float lookSphereCastRadius;

    public float lookRange;

    public float attackDistance = 20f;

    public float attackDistanceMin = 4f;

    public float runSpeed = 6f;

    public float runCoverSpeed = 8f;

    public float runAwaySpeed = 10f;

    public float rotationSpeed = 360;

    public float naStoppingDistance = 1.2f;

    public float naStoppingDistanceAtCover = 0.5f;
}
