/*
 * Drives a player character each physics step: it reads movement axes and passes them to
 * CharacterController, turns the body toward movement, aim or a nearby attack target, feeds
 * smoothed direction values to CharacterAnimation, reports velocity to PhotonTransformView and
 * places an aim marker. Aim comes from the attack axes, or from the mouse projected onto a
 * horizontal plane at the character's height, and is turned 45 degrees about Y between input space
 * and world space. Clients that don't own the object return early unless offline or disconnected,
 * though the watch object is moved first. Slide runs a coroutine that shrinks the capsule,
 * switches layer and slides along the last running direction, and OnEnable undoes that state if
 * the object was disabled mid-slide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace dalvinia
{
    public class CharacterMovement : MonoBehaviour
    {

        [Header("Ввод игрока касающийся только движения.")]
        [Header("Контроллеры:")]
        public CharacterAnimation characterAnimation; //Аниматор для управления анимациями
        public CharacterController characterController; //контроллер для управления движениями
        public CharacterWeapons characterWeapons; //контроллер для управления оружием
        public CharacterFight characterFight; //контроллер для управления боем
        WaitForSeconds waitForSlide; //подкат

        [Header("Подкат:")]
        public float slideTime = 2f;

        [HideInInspector]
        public PlayerAttackTarget attackMarkerObject;
        [HideInInspector]
        public Vector2 moveSpeedVec; //скорость движения персонажа
        [HideInInspector]
        public float moveSpeedCurrent; //текущая скорость передвижения персонажа по полу, не превышающая максимально установленную
        [HideInInspector]
        public float DirectionDampTime = .25f; //скорость изменения направления игрока
        [HideInInspector]
        public bool ApplyGravity = true; //нужна ли гравитация для персонажа
        public bool lockedMovement = false;

        public Transform AttackLookMarkerTransform;

        /// <summary>
        /// Movement axes from the last input read; when movement is locked offline they keep their
        /// previous values, because FixedUpdate skips reading them but still passes them to
        /// Animating.
        /// </summary>
        private float h;
        private float hR;
        /// <summary>
        /// Raw attack-stick axes, copied into the x and z of attackJoyVector.
        /// </summary>
        private float hA;
        private float v;
        private float vR;
        private float vA;
        private PhotonView m_PhotonView;
        private PhotonTransformView m_TransformView;
        [HideInInspector]
        public float SynchronizedMaxSpeed;
        [HideInInspector]
        public float TurnSpeedModifier;
        [HideInInspector]
        public float SynchronizedTurnSpeed;
        [HideInInspector]
        public float SynchronizedSpeedAcceleration;
        [HideInInspector]
        private float m_SpeedModifier;
        [HideInInspector]
        public bool isSliding;
        public bool isOffline;
        public Transform watchObjectTransform;

        Vector3 moveSpeedVec3 = Vector3.zero;
        /// <summary>
        /// Last movement direction seen while not sliding, so a slide keeps the heading it started
        /// with.
        /// </summary>
        Vector3 runSpeedVec3 = Vector3.zero;
        /// <summary>
        /// World-space aim direction of length 1, or zero when there is no aim.
        /// </summary>
        public Vector3 attackJoyVector = Vector3.zero;
        Ray ray;
        /// <summary>
        /// Horizontal plane moved to the character's height before each mouse raycast.
        /// </summary>
        Plane hPlane;
        float distance;
        /// <summary>
        /// How far ahead watchObjectTransform is placed: watchIdleDistance along the facing when
        /// movement input is weak, watchRunDistance along the movement otherwise.
        /// </summary>
        public float watchIdleDistance = 2f;
        public float watchRunDistance = 4f;

        CapsuleCollider playerCapsuleCollider;

        /// <summary>
        /// Centers that SlidingColliderMove lerps between; with the default values they are equal,
        /// so its loop ends on the first check.
        /// </summary>
        public Vector3 capsuleColliderCenterNormal = new Vector3(0f, 1.5f, 0f);
        public Vector3 capsuleColliderCenterSliding = new Vector3(0f, 1.5f, 0f);

        /// <summary>
        /// Smoothed DirectionV and DirectionH animator values, eased toward -1, 0 or 1 by lerpSpeed
        /// each step and snapped to 0 within 0.01.
        /// </summary>
        private float _vv;
        private float _hh;
        public float lerpSpeed = .2f;

        Coroutine slidingColliderMoveCor;

        // Use this for initialization
        void Start()
        {

            // m_PhotonView is read in FixedUpdate whenever isOffline is false, and m_TransformView
            // receives the synchronized velocity there.
            m_PhotonView = GetComponent<PhotonView>();
            m_TransformView = GetComponent<PhotonTransformView>();
            hPlane = new Plane(Vector3.up, Vector3.zero);

            waitForSlide = new WaitForSeconds(slideTime);

            //Если маркер атаки не установлен
            if (!AttackLookMarkerTransform && GameRoomManager.instance)
            {
                // Falls back to the room's shared marker when none is assigned in the inspector.
                AttackLookMarkerTransform = GameRoomManager.instance.gameRoomControlsManager.AttackLookMarkerTransform;
            }

            playerCapsuleCollider = GetComponent<CapsuleCollider>();
            // Sliding uses this collider without a null check, so the object needs a
            // CapsuleCollider.
            playerCapsuleCollider.center = capsuleColliderCenterNormal;

            if (!characterAnimation)
            {
                characterAnimation = GetComponent<CharacterAnimation>();
            }

            // With no animators set, borrows the one CharacterSkin took from its spawned skin;
            // CharacterSkin sets it in Awake, which Unity runs before this Start.
            if (characterAnimation.animators.Length == 0)
            {
                CharacterSkin characterSkin = GetComponent<CharacterSkin>();
                if (characterSkin)
                {
                    if (characterSkin.animator)
                    {
                        characterAnimation.animators = new Animator[1];
                        characterAnimation.animators[0] = characterSkin.animator;
                    }
                }
            }
        }

        private void OnEnable()
        {            
            // OnEnable also runs before Start on first activation, when playerCapsuleCollider is
            // still unassigned, hence the check.
            if (playerCapsuleCollider)
            {
                playerCapsuleCollider.center = capsuleColliderCenterNormal;
            }

            //Если подкат был прерван отключением объекта
            if (isSliding)
            {
                // Unity stops coroutines when the object is disabled, so Sliding never reached its
                // own cleanup; these steps repeat it, back to layer 8 and height 3.
                isSliding = false;
                gameObject.layer = 8;
                characterController.CharacterSlide(runSpeedVec3.normalized, false);
                characterAnimation.SetBool("IsSliding", false);
                playerCapsuleCollider.height = 3f;
            }
        }

        private void OnDrawGizmosSelected()
        {
            // Scene-view aid: a yellow ray for the stored run direction 2 units up, and a white
            // ray with a sphere at its tip for the aim vector scaled by 5, 3 units up.
            Gizmos.color = Color.yellow;
            Gizmos.DrawRay(transform.position + Vector3.up * 2f, runSpeedVec3.normalized * 4f);
            Gizmos.color = Color.white;

            Gizmos.DrawRay(transform.position + Vector3.up * 3f, attackJoyVector * 5f);
            Gizmos.DrawSphere(transform.position + Vector3.up * 3f + (attackJoyVector * 5f), .05f);

        }

        void FixedUpdate()
        {

            // Runs on every copy, before the ownership check. Example with watchRunDistance 4:
            // input (1, 0) becomes (1, 0, 0), turned 45 degrees about Y to about (0.71, 0, -0.71),
            // so the object sits 4 units that way.
            if (watchObjectTransform)
            {

                if (moveSpeedVec.magnitude > .3f)
                {
                    moveSpeedVec3 = new Vector3(moveSpeedVec.x, 0, moveSpeedVec.y);
                    moveSpeedVec3 = Quaternion.Euler(0, 45, 0) * moveSpeedVec3;

                    // Not updated during a slide, so the slide direction and the sliding turn
                    // below keep the pre-slide heading.
                    if (!isSliding)
                        runSpeedVec3 = moveSpeedVec3;

                    watchObjectTransform.position = transform.position + moveSpeedVec3 * watchRunDistance;
                }
                else
                {
                    watchObjectTransform.position = transform.position + transform.forward * watchIdleDistance;
                }
            }

            //Если игрок создан не этим клиентом
            //и режим игры не офлайн
            if ((!isOffline && !m_PhotonView.isMine && PhotonNetwork.connected))
            {
                return; //не выполнять Update
            }

            //Если движение заблокированно
            if (!isOffline && lockedMovement)
            {
                // Online, a locked character reports zero velocity and skips everything below,
                // aiming included; offline it carries on without reading new input.
                m_TransformView.SetSynchronizedValues(Vector3.zero, 0);
                return;
            }

            // A character that falls below y = -2 is put back at y = 2 with x and z unchanged.
            if (transform.position.y < -2f)
            {
                Vector3 vector = transform.position;
                vector.y = 2f;
                transform.position = vector;
            }

            if (!lockedMovement)
            {

                //Считываем ввод движения
                h = CrossPlatformInputManager.GetAxisRaw("Horizontal");
                v = CrossPlatformInputManager.GetAxisRaw("Vertical");

                //Применяем наш ввод
                characterController.CharacterMove(h, v);

            }
            //Если игрок подкатывается
            if (isSliding)
            {

                // While sliding, TurnSpeed stays 0 and the body turns toward runSpeedVec3 at the
                // controller's target lerp speed.
                characterAnimation.SetFloat("TurnSpeed", 0);
                moveSpeedVec3 = runSpeedVec3;

                // LookRotation needs a non-zero vector, so a zero run direction leaves the
                // rotation as it is.
                if(moveSpeedVec3.magnitude > 0)
                    transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(moveSpeedVec3), characterController.turnLerpSpeedWithTarget);
                
            }else
            {
                // Free-aim branch, taken when a marker object exists and its target is missing or
                // more than 15 units away. Without aim the controller turns the body from movement
                // input; with aim and no target the body lerps toward attackJoyVector; with aim
                // and a distant target it does not turn.
                if (attackMarkerObject && (!attackMarkerObject.target || Vector3.Distance(attackMarkerObject.target.transform.position, transform.position) > 15f))
                {
                    if (attackJoyVector.magnitude == 0)
                    {
                        characterController.CharacterTurn(h, v);

                        characterAnimation.SetFloat("TurnSpeed", 0f);
                    }
                    else if (attackJoyVector.magnitude > 0f && !attackMarkerObject.target)
                    {

                        Vector3 forwardA = (transform.rotation * Vector3.forward);
                        Vector3 forwardB = (Quaternion.LookRotation(attackJoyVector) * Vector3.forward);

                        // Headings from Atan2 of x and z for the current facing and the aim; their
                        // difference goes to the animator as TurnSpeed.
                        float angleA = Mathf.Atan2(forwardA.x, forwardA.z);
                        float angleB = Mathf.Atan2(forwardB.x, forwardB.z);

                        float angleDiff = Mathf.DeltaAngle(angleA, angleB);

                        characterAnimation.SetFloat("TurnSpeed", angleDiff);
                        transform.rotation = transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(attackJoyVector), characterController.turnLerpSpeedWithTarget);
                    }
                    else
                    {
                        characterAnimation.SetFloat("TurnSpeed", 0);
                    }
                }
                else
                {
                    // Lock-on branch, taken with no marker object or with a target within 15
                    // units. With a target the body turns toward it; with no marker object vec is
                    // the character's own position, so it turns toward the world origin.
                    characterAnimation.SetFloat("TurnSpeed", 0);

                    Vector3 vec;
                    if (attackMarkerObject)
                    {
                        vec = (transform.position - attackMarkerObject.target.position);

                    }
                    else
                    {
                        vec = (transform.position);
                    }
                    vec.Normalize();
                    // y is zeroed after normalizing, so height never tilts the body, and a target
                    // straight above or below gives a zero vector and no turn.
                    vec.y = 0;
                    if (vec.magnitude > 0.0f)
                        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(-vec), characterController.turnLerpSpeedWithTarget);

                    moveSpeedVec3 = transform.rotation.eulerAngles;
                }
            }

            // Animating stores the axes and sets MoveSpeed and IsMoving; the MoveSpeed on the next
            // line is written after it, e.g. h = 1, v = 1 gives 2.
            Animating(h, v);

            //Устанавливаем скорость движения на основе текущего ввода управления
            characterAnimation.SetFloat("MoveSpeed", h * h + v * v);

            float InputMagnitude = Mathf.Abs(v) + Mathf.Abs(h);

            m_SpeedModifier = 1f;

            // The facing scaled by SynchronizedMaxSpeed; when that speed is 0, both direction
            // values below ease to 0.
            Vector3 velocity = transform.forward.normalized * SynchronizedMaxSpeed * m_SpeedModifier;

            // DirectionH measures how well the facing agrees with the controller's last velocity,
            // cut to 1 above 0.35, -1 below -0.35 and 0 between, then eased. Example: moving
            // straight backwards gives -1, and with lerpSpeed 0.2 _hh goes 0, -0.2, -0.36, -0.49
            // over three steps.
            float _dot = Vector3.Dot(velocity.normalized, characterController.lastVelocity.normalized);

            if (velocity.magnitude == 0)
                _dot = 0;

            if (_dot > .35)
                _dot = 1;
            else if (_dot < -.35)
                _dot = -1;
            else
                _dot = 0;

            _hh = Mathf.Lerp(_hh, _dot, lerpSpeed);

            if (_hh < 0.01f && _hh > -0.01f)
                _hh = 0;

            characterAnimation.SetFloat("DirectionH", _hh);

            Vector3 inputDir = transform.rotation * velocity.normalized;
            inputDir.Normalize();

            // playerMovement turned 90 degrees about Y as (z, y, -x) tests sideways motion against
            // the facing. Example: facing (0, 0, 1) and playerMovement (1, 0, 0) give _cross -1;
            // dist between them is about 1.41, cut to 1, and the negative _cross flips it to -1.
            float _cross = Vector3.Dot(velocity.normalized, new Vector3(characterController.playerMovement.z, characterController.playerMovement.y, -characterController.playerMovement.x));
            if (Mathf.Abs(_cross) > .4f)
            {
                float dist = Vector3.Distance(characterController.playerMovement, velocity.normalized);

                if (velocity.magnitude == 0)
                    dist = 0;

                if (dist > .45)
                    dist = 1;
                else if (dist < -.45)
                    dist = -1;
                else
                    dist = 0;

                if (_cross > 0)
                {
                }
                else
                {
                    dist = -dist;
                }


                _vv = Mathf.Lerp(_vv, dist, lerpSpeed);

                if (_vv < 0.01f && _vv > -0.01f)
                    _vv = 0;

                characterAnimation.SetFloat("DirectionV", _vv);
            }
            else
            {
                // Without enough sideways motion, _vv eases back to 0.
                _vv = Mathf.Lerp(_vv, 0, lerpSpeed);

                if (_vv < 0.01f && _vv > -0.01f)
                    _vv = 0;

                characterAnimation.SetFloat("DirectionV", _vv);
            }

            // Photon gets the controller's movement direction scaled by its moveSpeed, with a turn
            // speed of 0.
            if (!isOffline)
                m_TransformView.SetSynchronizedValues(characterController.playerMovement.normalized * characterController.moveSpeed, 0);


            // Aim is read after movement and turning, so the turning code earlier in the step uses
            // the previous step's aim.
            hA = CrossPlatformInputManager.GetAxisRaw("HorizontalA");
            vA = CrossPlatformInputManager.GetAxisRaw("VerticalA");

            attackJoyVector.x = hA;
            attackJoyVector.y = 0;
            attackJoyVector.z = vA;

            if (characterFight)
            {
                if (!characterFight.touchInputOnly)
                {


                    // When input is not touch-only, the mouse replaces the stick whenever its ray
                    // hits the plane at the character's height; the offset is turned -45 degrees
                    // so the +45 turn below gives back the world direction.
                    ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    hPlane.SetNormalAndPosition(Vector3.up, transform.position);
                    if (hPlane.Raycast(ray, out distance)) //get distance and check for hit
                    {
                        attackJoyVector = Quaternion.Euler(0, -45, 0) * (ray.GetPoint(distance) - transform.position);
                        attackJoyVector.Normalize();
                    }
                }
            }


            // Dead zone: a length of 0.75 or less means no aim, e.g. (0.5, 0.5) with length 0.71
            // is dropped while (0.6, 0.6) with length 0.85 is kept; kept vectors get length 1 and
            // turn 45 degrees into world space.
            if (attackJoyVector.magnitude > .75f)
            {
                attackJoyVector.Normalize();
                attackJoyVector = Quaternion.Euler(0, 45, 0) * attackJoyVector;
            }
            else
            {
                //Если не было каких-то wasd или стика то идти в стремлении куда смотрит
                attackJoyVector = Vector3.zero;
            }

            if (AttackLookMarkerTransform)
            {
                if (attackJoyVector.magnitude > 0)
                {
                    AttackLookMarkerTransform.rotation = Quaternion.LookRotation(attackJoyVector);
                }
                // Rotate works in local space, so this 90 degree X turn is applied on top of the
                // look rotation.
                AttackLookMarkerTransform.Rotate(new Vector3(90, 0, 0));
                
                if (attackJoyVector.magnitude > 0)
                {
                    AttackLookMarkerTransform.position = transform.position + Vector3.up * 0.07f;
                }
                else
                {
                    // With no aim the marker is parked 1000 units below the origin instead of
                    // being disabled.
                    AttackLookMarkerTransform.position = (-Vector3.up) * 1000;
                }
                
                
            }
        }

        /// <summary>
        /// Draws the aim vector from the character's feet in the scene view.
        /// </summary>
        void OnDrawGizmos()
        {
            Gizmos.DrawRay(transform.position, attackJoyVector); // направление стика
        }

        /// <summary>
        /// Заблокировать или разблокировать движение персонажу
        /// </summary>
        /// <param name="isLocked"></param>
        public void LockMovement(bool isLocked = true)
        {
            //Тормозим персонажа
            characterController.Stop();
            //Устанавливаем lockedMovement
            lockedMovement = isLocked;
        }

        /// <summary>
        /// A normalized non-zero vector has length 1, so moveSpeedCurrent is the full moveSpeed for
        /// any input: h = 0.3, v = 0 gives the same as h = 1. No input gives 0.
        /// </summary>
        private void Animating(float h, float v)
        {

            //Обновить переменные которые зависят от ввода управления
            moveSpeedVec.x = h;
            moveSpeedVec.y = v;

            //считаем какая скорость передвижения по земле будет у персонажа с учётом того что мы используем и вправо и влево //и вверх или вниз,
            //для этого мы просто нормализуем все вместе
            moveSpeedCurrent = moveSpeedVec.normalized.magnitude * characterController.moveSpeed;

            if (characterAnimation)
            {
                //уставливаем переменную в аниматоре чтобы могли переключится в анимацию бега
                characterAnimation.SetFloat("MoveSpeed", moveSpeedVec.normalized.magnitude * characterController.moveSpeed);
            }

            //если есть хоть какое - то движение в любую сторону то запускаем анимацию ходьбы, иначе анимацию ожидания
            if (h != 0 || v != 0)
                characterAnimation.SetBool("IsMoving", true);
            else
                characterAnimation.SetBool("IsMoving", false);

        }

        /// <summary>
        /// Refused while locked or already sliding; Sliding sets isSliding before its first yield,
        /// so a second call in the same frame is refused too.
        /// </summary>
        public void Slide()
        {

            if (lockedMovement || isSliding)
                return;

            StartCoroutine(Sliding());

        }

        IEnumerator SlidingColliderMove()
        {

            playerCapsuleCollider.center = capsuleColliderCenterNormal;

            float timer = 0;

            // timer grows by three fixed steps per step; at fixedDeltaTime 0.02 it passes 1 after
            // 17 physics steps, about a third of a second, where Vector3.Lerp clamps, the centers
            // match and the loop ends.
            while (playerCapsuleCollider.center != capsuleColliderCenterSliding)
            {
                timer += Time.fixedDeltaTime * 3;
                playerCapsuleCollider.center = Vector3.Lerp(capsuleColliderCenterNormal, capsuleColliderCenterSliding, timer);
                yield return new WaitForFixedUpdate();
            }

        }

        /// <summary>
        /// Shrinks the capsule to height 1, switches to layer 11 and has the controller slide along
        /// the stored run direction; when the countdown ends it reverses these steps and restores
        /// height 3 and layer 8.
        /// </summary>
        IEnumerator Sliding()
        {
            playerCapsuleCollider.height = 1f;
            slidingColliderMoveCor = StartCoroutine(SlidingColliderMove());

            isSliding = true;
            characterAnimation.SetBool("IsSliding", true);
            characterController.CharacterSlide(runSpeedVec3.normalized, true);
            gameObject.layer = 11;

            // The countdown falls by 1.3 per second, so a slide lasts 1.5 / 1.3, about 1.15
            // seconds.
            float slide = 1.5f;
            while (slide > 0)
            {
                slide -= Time.deltaTime * 1.3f;
                yield return null;
            }

            isSliding = false;
            gameObject.layer = 8;

            characterController.CharacterSlide(runSpeedVec3.normalized, false);
            characterAnimation.SetBool("IsSliding", false);

            // Stopped before the center is reset, so an unfinished lerp can't move it again
            // afterwards.
            StopCoroutine(slidingColliderMoveCor);

            playerCapsuleCollider.center = capsuleColliderCenterNormal;
            playerCapsuleCollider.height = 3f;

        }

    }
}
