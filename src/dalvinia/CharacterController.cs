/*
 * Drives a character's Rigidbody from movement input, slide state and a fading push. CharacterMove
 * sets the velocity and stores the move direction, and CharacterTurn reads that direction to
 * rotate the graphic model, so Turn must follow Move in the same frame. PushEffect adds a velocity
 * that shrinks every tenth of a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace dalvinia
{
    public class CharacterController : MonoBehaviour
    {
        public float moveSpeed = 2f;
        public float moveSpeedNormal = 2f;
        public float moveSpeedShooting = 2f;
        public float speedMultiplier = 1f;
        [HideInInspector]
        public PlayerAttackTarget attackMarkerObject;
        public GameObject graphicModel;
        public float turnLerpSpeedWithTarget = 0.8f, turnLerpSpeedWithoutTarget = 0.4f;
        private float rotY = 45;
        public Vector3 playerMovement;
        Vector3 velocitySave;
        [HideInInspector]
        public Rigidbody playerRigidBody;
        public float slide = 0;
        public Vector3 slideDir;
        public Vector3 velocityEffect;

        public bool stopped = false;

        public Vector3 lastVelocity;
        void Awake()
        {
            playerRigidBody = GetComponent<Rigidbody>();
        }

        public void CharacterMove(float h, float v)
        {
            // Input is turned 45 degrees about Y and normalized, so a diagonal (1, 1) moves no
            // faster than (1, 0); a zero input stays zero and takes the else branch.
            playerMovement.Set(h, 0, v);
            playerMovement = Quaternion.Euler(0, rotY, 0) * playerMovement;
            playerMovement = playerMovement.normalized;

            if (playerMovement.normalized.magnitude > 0)
            {
                velocitySave = playerRigidBody.velocity;
                velocitySave.x = 0;
                velocitySave.z = 0;
                // Only vertical velocity is kept: an upward part is cut to zero, and a downward
                // one gains one fixed step of gravity, so -1 becomes about -1.196 with gravity
                // -9.81 and a 0.02 s step.
                if (velocitySave.y > 0)
                    velocitySave.y = 0;
                else
                    velocitySave.y += Physics.gravity.y * Time.fixedDeltaTime;

                lastVelocity = playerRigidBody.velocity;
                // While sliding, the input is ignored and the slide direction sets the horizontal
                // speed.
                if (slide > 0)
                {
                    playerRigidBody.velocity = velocitySave + slideDir * slide + velocityEffect;
                    return;
                }
                playerRigidBody.velocity = playerMovement * moveSpeed * speedMultiplier + velocitySave + velocityEffect;
            }
            else
            {
                // With no input, horizontal velocity is dropped; in the sliding case the velocity
                // is set without the kept vertical part.
                playerMovement = playerRigidBody.velocity;
                playerMovement.x = 0;
                playerMovement.z = 0;
                if (slide > 0)
                {
                    playerRigidBody.velocity = slideDir * slide + velocityEffect;
                }
                else
                {
                    playerRigidBody.velocity = playerMovement + velocityEffect;
                }
                // Clearing the direction makes CharacterTurn see no movement and leave the model's
                // rotation as it is.
                playerMovement = Vector3.zero;
            }
        }

        public void Stop()
        {
            playerRigidBody.velocity = Vector3.zero;
        }

        public void CharacterSlide(Vector3 dir, bool isSlide)
        {
            slideDir = dir;
            if (isSlide)
            {
                // Slide speed is fixed at 9 while sliding, and the direction is stored either way.
                this.slide = 9f;
            }
            else
            {
                this.slide = 0f;
            }
        }
        public void CharacterTurn(float h, float v)
        {
            Quaternion quaternionRotation = Quaternion.Euler(0, rotY, 0);

            // Each call moves the model a fixed fraction toward the move direction, and the
            // fraction is larger when the attack marker has a target.
            if (playerMovement.normalized.magnitude > 0)
                if (attackMarkerObject && attackMarkerObject.target)
                {
                    graphicModel.transform.rotation = Quaternion.Lerp(graphicModel.transform.rotation, Quaternion.LookRotation(playerMovement.normalized), turnLerpSpeedWithTarget);
                }
                else
                {
                    graphicModel.transform.rotation = Quaternion.Lerp(graphicModel.transform.rotation, Quaternion.LookRotation(playerMovement.normalized), turnLerpSpeedWithoutTarget);
                }
        }

        public void PushEffect(Vector3 effectVec, float time)
        {
            StartCoroutine(PushEffectEnumerator(effectVec, time));
        }

        IEnumerator PushEffectEnumerator(Vector3 effectVec, float time)
        {
            // The vector is cut to two thirds before each 0.1 s wait and then zeroed: (3, 0, 0)
            // over 0.25 s gives 2, 1.33, 0.89, then 0. Overlapping pushes share velocityEffect,
            // and each coroutine sets it to zero when it ends.
            velocityEffect = effectVec;
            while (time > 0)
            {
                time -= 0.1f;
                velocityEffect = 2f * velocityEffect / 3f;
                yield return new WaitForSeconds(0.1f);
            }
            velocityEffect = Vector3.zero;
        }


    }
}
