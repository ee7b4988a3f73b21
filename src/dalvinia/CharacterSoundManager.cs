/*
 * Plays FMOD sounds for a character. Start creates event instances from the event paths set in the
 * inspector and skips the optional ones left empty, and the Play methods and TakenDamage start
 * them. Local instances play when the object has no PhotonView or is owned by this client, and
 * evade also has a network instance for other clients' characters. TakenDamage picks either a
 * health-hit sound or a pooled shield-hit sound from LivingForm's current shields.
 */
using UnityEngine;

namespace dalvinia
{
    public class CharacterSoundManager : MonoBehaviour
    {
        LivingForm livingForm = null;

        [Header("Sounds")]
        [FMODUnity.EventRef] public string evade_local_ref;
        FMOD.Studio.EventInstance evade_local = new FMOD.Studio.EventInstance();
        [FMODUnity.EventRef] public string evade_net_ref;
        FMOD.Studio.EventInstance evade_net = new FMOD.Studio.EventInstance();
        [FMODUnity.EventRef] public string fStep_local_ref;
        FMOD.Studio.EventInstance fStep_local = new FMOD.Studio.EventInstance();
        [FMODUnity.EventRef] public string fStep_net_ref;
        FMOD.Studio.EventInstance fStep_net = new FMOD.Studio.EventInstance();

        [FMODUnity.EventRef] public string shield_break_local_ref;
        FMOD.Studio.EventInstance shield_break_local = new FMOD.Studio.EventInstance();

        [FMODUnity.EventRef] public string shield_damage_local_ref;
        /// <summary>
        /// Five separate instances of one shield-hit event, so hits in quick succession can play
        /// over each other instead of restarting one instance; shield_damage_local_counter picks
        /// the next.
        /// </summary>
        FMOD.Studio.EventInstance[] shield_damage_local = new FMOD.Studio.EventInstance[5];
        int shield_damage_local_counter = 0;

        [FMODUnity.EventRef] public string wswitch_local_ref;
        FMOD.Studio.EventInstance wswitch_local = new FMOD.Studio.EventInstance();

        [FMODUnity.EventRef] public string takenDamage_local_ref;
        FMOD.Studio.EventInstance takenDamage_local = new FMOD.Studio.EventInstance();



        PhotonView m_PhotonView;
        CharacterWeapons characterWeapons;

        private void Start()
        {
            characterWeapons = GetComponent<CharacterWeapons>();
            m_PhotonView = GetComponent<PhotonView>();
            livingForm = GetComponent<LivingForm>();

            // Evade and footstep paths are used without a check; the four below are created only
            // when their path is non-empty.
            evade_local = FMODUnity.RuntimeManager.CreateInstance(evade_local_ref);
            evade_net = FMODUnity.RuntimeManager.CreateInstance(evade_net_ref);

            fStep_local = FMODUnity.RuntimeManager.CreateInstance(fStep_local_ref);
            fStep_net = FMODUnity.RuntimeManager.CreateInstance(fStep_net_ref);

            if(shield_break_local_ref.Length > 0)
                shield_break_local = FMODUnity.RuntimeManager.CreateInstance(shield_break_local_ref);

            if (shield_damage_local_ref.Length > 0)
            {
                for (int i = 0; i < shield_damage_local.Length; i++)
                {
                    shield_damage_local[i] = FMODUnity.RuntimeManager.CreateInstance(shield_damage_local_ref);
                }
            }

            if(wswitch_local_ref.Length > 0)
                wswitch_local = FMODUnity.RuntimeManager.CreateInstance(wswitch_local_ref);

            if(takenDamage_local_ref.Length > 0)
                takenDamage_local = FMODUnity.RuntimeManager.CreateInstance(takenDamage_local_ref);
        }

        public void PlaySound_WeaponSwitch()
        {
            // A missing PhotonView counts as local, so offline characters play the local sounds.
            if (m_PhotonView == null || m_PhotonView.isMine)
                wswitch_local.start();
        }

        public void PlaySound_Evade()
        {
            if (m_PhotonView == null || m_PhotonView.isMine)
                evade_local.start();
            else
                evade_net.start();
        }

        public void PlaySound_ShieldBreak()
        {
            if (m_PhotonView == null || m_PhotonView.isMine)
                shield_break_local.start();
        }

        /// <summary>
        /// Expects livingForm to already show the hit: shields at 0 or below pick the health sound,
        /// e.g. shields 0 plays takenDamage_local while shields 12 plays the next pooled shield
        /// sound. Damage of 0 or less plays nothing.
        /// </summary>
        public void TakenDamage(float damageAverage, LivingForm from)
        {
            if (!livingForm)
                return;

            if (damageAverage <= 0)
                return;

            if (m_PhotonView == null || m_PhotonView.isMine)
            {
                if (livingForm.shields <= 0f && takenDamage_local.isValid())
                {
                    takenDamage_local.start();
                }
                else if (livingForm.shields > 0f && shield_damage_local[shield_damage_local_counter].isValid() && shield_damage_local_counter <= shield_damage_local.Length - 1)
                {
                    shield_damage_local[shield_damage_local_counter].start();
                    shield_damage_local_counter++;
                    // The counter returns to 0 when it reaches Length - 1, so with five slots it
                    // counts 0, 1, 2, 3 and wraps.
                    if (shield_damage_local_counter == (shield_damage_local.Length - 1))
                    {
                        shield_damage_local_counter = 0;
                    }
                }

            }
        }
    }
}
