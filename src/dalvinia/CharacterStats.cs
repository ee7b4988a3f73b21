/*
 * Reflects a character's health and shield state in UI, events and the room manager. Start
 * registers the player with GameRoomManager, picks a random color and a name for the owned player,
 * pushes the starting values to events and bars, loads weapons and, for the owned player, records
 * it as the room's local player. TakenDamage runs after LivingForm has changed and handles
 * feedback, death and the shield-break sound, while ReviveHealAdd gathers healing on a dead
 * character until it revives. Health and name reach other clients through OnPhotonSerializeView,
 * and every ownership request is granted.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace dalvinia
{
    public class CharacterStats : Photon.PunBehaviour, IPunObservable
    {

        public LivingForm livingForm;
        public CharacterWeapons characterWeapons;
        public CharacterSoundManager characterSoundManager;
        public Transform lookTransform;

        public Text healthText;
        public CharacterMovement characterMovement;
        public CharacterFight characterFight;
        public Color playerColor;
        public Vector3 playerColorOverNet;
        /// <summary>
        /// Healing gathered while dead; reset to 0 on revive or when the character is found alive.
        /// </summary>
        private float reviveHeal = 0f;

        PhotonView m_PhotonView;

        public GameObject reviveUIObject;
        public Text reviveUIText;

        public Text nameUIText;

        public string playerName = string.Empty;


        public UnityEvent takeDamage_Event;

        /// <summary>
        /// Invoked with (current, max) for shields and for health in Start and in every TakenDamage
        /// that passes the ownership check.
        /// </summary>
        public MyTwoFloatsEvent damageShieldsTaken;
        public MyTwoFloatsEvent damageHealthTaken;

        public bool isOffline = false;

        public bool itIsNotRealPlayer;
        string[] randomPlayerNames = new string[]{
        "dalvinia",
        };

        void Start()
        {
            if (!isOffline)
            {
                // Offline, m_PhotonView stays null, so every check below that needs it skips the
                // room bars and local-player setup.
                m_PhotonView = GetComponent<PhotonView>();
                //Adding player to player list in game room manager
                if (GameRoomManager.instance)
                {
                    // AddPlayer gets playerName as it stands before the name is chosen further
                    // down.
                    GameRoomManager.instance.AddPlayer(gameObject, playerName);
                }
            }

            if (GameRoomManager.instance && GameRoomManager.instance.playerCamera)
            {
                camGlitch = GameRoomManager.instance.playerCamera.GetComponent<UI_CamGlitch>();
            }

            if (healthText)
            {
                // One decimal place, e.g. 75 shows as 75.0.
                healthText.text = livingForm.health.ToString("F1");
            }

            

            playerColor = Random.ColorHSV();

            playerColorOverNet = new Vector3(playerColor.r, playerColor.g, playerColor.b);

            if ((!isOffline) && m_PhotonView && m_PhotonView.isMine)
            {
                // Random.Range with ints excludes its maximum; with one name, Range(0, 0) returns
                // index 0. A PlayFabTesting instance replaces the pick.
                playerName = randomPlayerNames[Random.Range(0, randomPlayerNames.Length - 1)];

                if (PlayFabTesting.instance)
                {
                    playerName = PlayFabTesting.instance.playerName;
                }

                //Setting UI name
                nameUIText.text = playerName;
            }

            // Invoked on every copy, owned or not, so listeners get the starting values once.
            damageHealthTaken.Invoke(livingForm.health, livingForm.healthMax);
            damageShieldsTaken.Invoke(livingForm.shields, livingForm.shieldsMax);

            //Setting UI health bar
            if (!isOffline && m_PhotonView && GameRoomManager.instance && GameRoomManager.instance.gameRoomControlsManager.player1HealthBars && m_PhotonView.isMine)
            {
                GameRoomManager.instance.gameRoomControlsManager.player1HealthBars.SetHealth(livingForm.health, livingForm.healthMax);
                GameRoomManager.instance.gameRoomControlsManager.player1HealthBars.SetShields(livingForm.shields, livingForm.shieldsMax);
            }



            if (characterWeapons != null)
            {
                characterWeapons.LoadWeapons();
            }


            if (!isOffline && m_PhotonView && m_PhotonView.isMine && GameRoomManager.instance)
            {

                GameRoomManager.instance.localPlayerTransform = gameObject.transform;
                GameRoomManager.instance.localPlayerObject = gameObject;
                GameRoomManager.instance.localPlayerLivingForm = gameObject.GetComponent<LivingForm>();
                GameRoomManager.instance.localPlayerCharacterWeapons = gameObject.GetComponent<CharacterWeapons>();

                // Called only after all four local-player references are set.
                GameRoomManager.instance.LocalPlayerChanged();

                if (flyBySoundTrigger)
                {
                    flyBySoundTrigger.SetActive(true);
                }
            }
        }

        public GameObject flyBySoundTrigger;

        public void ReviveHealAdd(float healAmount)
        {

            // A living character hides the revive UI and resets the counter, so healing it here
            // adds nothing.
            if (livingForm.health > 0)
            {
                reviveUIObject.SetActive(false);
                reviveHeal = 0;
                reviveUIText.text = "REVIVE ME";
                return;
            }

            reviveHeal += healAmount;
            reviveUIObject.SetActive(true);
            reviveUIText.text = reviveHeal.ToString("F1");

            // Example: heals of 40, 40 and 30 reach 110, which revives with health 50 and drops
            // the excess. TakenDamage(0, null) refreshes bars and events without firing
            // takeDamage_Event, and health 50 keeps it out of the death branch.
            if (reviveHeal >= 100)
            {
                reviveUIObject.SetActive(true);
                reviveHeal = 0;
                reviveUIText.text = string.Empty;
                livingForm.health = 50;
                TakenDamage(0, null);
                characterFight.Revive();
            }
        }

        UI_CamGlitch camGlitch;

        /// <summary>
        /// Called with the hit already applied to livingForm; remote copies return at once, while a
        /// missing PhotonView lets offline characters through. Only damageAverage above 0 fires
        /// takeDamage_Event, so 0 can be passed just to refresh the displays.
        /// </summary>
        public void TakenDamage(float damageAverage, LivingForm from)
        {
            //Если обьект не создан этим клиентом то пропускаем действия
            if (m_PhotonView && !m_PhotonView.isMine)
                return;


            // The camera glitch plays only when shields are exactly 0.
            if (livingForm.shields == 0 && camGlitch)
            {
                camGlitch.GlitchDamage();
            }

            damageHealthTaken.Invoke(livingForm.health, livingForm.healthMax);
            damageShieldsTaken.Invoke(livingForm.shields, livingForm.shieldsMax);

            if (damageAverage > 0)
                takeDamage_Event.Invoke();

            if (healthText)
            {
                healthText.text = livingForm.health.ToString("F1");
            }

            //Setting health and shield bars
            if (GameRoomManager.instance && GameRoomManager.instance.gameRoomControlsManager.player1HealthBars && m_PhotonView && m_PhotonView.isMine)
            {
                GameRoomManager.instance.gameRoomControlsManager.player1HealthBars.SetHealth(livingForm.health, livingForm.healthMax);
                GameRoomManager.instance.gameRoomControlsManager.player1HealthBars.SetShields(livingForm.shields, livingForm.shieldsMax);
            }

            // At 0 or below, health is clamped to 0, CharacterFight.Death runs, the revive UI
            // shows and movement is locked; every such call repeats these steps.
            if (livingForm.health <= 0)
            {
                livingForm.health = 0;

                if (characterFight)
                {
                    characterFight.Death();
                }

                if (reviveUIObject)
                {
                    reviveUIObject.SetActive(true);
                }

                if (characterMovement)
                {
                    characterMovement.LockMovement(true);
                }
            }

            if (characterSoundManager)
            {
                // shieldWasBefore holds the shields from the previous call and starts at 0, so the
                // sound needs a recorded positive value: previous 20 and now 0 plays it, previous
                // 0 and now 0 does not.
                if (shieldWasBefore > 0 && livingForm.shields == 0)
                {
                    characterSoundManager.PlaySound_ShieldBreak();
                }
            }

            healthWasBefore = livingForm.health;
            shieldWasBefore = livingForm.shields;

        }

        float healthWasBefore = 0f;
        float shieldWasBefore = 0f;

        /// <summary>
        /// Refreshes the owned player's bars from livingForm's current values.
        /// </summary>
        public void UpdateShieldsUI(float x, float y)
        {
            //Setting health and shield bars
            if (GameRoomManager.instance && GameRoomManager.instance.gameRoomControlsManager.player1HealthBars && m_PhotonView && m_PhotonView.isMine)
            {
                GameRoomManager.instance.gameRoomControlsManager.player1HealthBars.SetHealth(livingForm.health, livingForm.healthMax);
                GameRoomManager.instance.gameRoomControlsManager.player1HealthBars.SetShields(livingForm.shields, livingForm.shieldsMax);
            }
        }

        public void ChangeHealth(float change)
        {

        }

        /// <summary>
        /// The owner writes health then name and other clients read them in that same order, so the
        /// two sides must change together; both sides also show the revive UI when health is 0 or
        /// below.
        /// </summary>
        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            if (stream.isWriting)
            {
                stream.SendNext(livingForm.health);
                stream.SendNext(playerName);
                if (livingForm.health <= 0)
                {
                    reviveUIObject.SetActive(true);
                }
                else
                {
                    reviveUIObject.SetActive(false);
                }

            }
            else
            {

                // Health arrives boxed and is cast back to float, overwriting the LivingForm value
                // on the receiving copy.
                livingForm.health = (float)stream.ReceiveNext();
                playerName = (string)stream.ReceiveNext();

                //Setting UI name
                nameUIText.text = playerName;

                if (livingForm.health <= 0)
                {
                    reviveUIObject.SetActive(true);
                }
                else
                {
                    reviveUIObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Grants every request by transferring the view to the requesting player's ID.
        /// </summary>
        public override void OnOwnershipRequest(object[] viewAndPlayer)
        {
            PhotonView requestedView = viewAndPlayer[0] as PhotonView;
            PhotonPlayer requestingPlayer = viewAndPlayer[1] as PhotonPlayer;


            Debug.Log("OnOwnershipRequest(): Player " + requestingPlayer + " requests ownership of: " + requestedView + ".");

            requestedView.TransferOwnership(requestingPlayer.ID);
        }

    }

}
