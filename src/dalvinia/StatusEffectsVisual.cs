/*
 * Shows or hides one effect object per status (fire, cold, electro and the three pairs) and
 * mirrors each status in a bool flag. The flags pack into a decimal number with one digit per
 * status, so the whole state fits in an int. GetStatusInt builds that number, SetStatusInt
 * replaces the whole state from it, and AddStatusInt only switches statuses on. Effect changes one
 * status by type and keeps its flag in step, while EffectFire, EffectCold and EffectElectro only
 * toggle the object. OnDisable clears the flags.
 */
using UnityEngine;

namespace dalvinia
{
    public class StatusEffectsVisual : MonoBehaviour
    {
        public bool statusFireEnabled;
        public bool statusColdEnabled;
        public bool statusElectroEnabled;
        public bool statusFireColdEnabled;
        public bool statusFireElectroEnabled;
        public bool statusColdElectroEnabled;

        public Transform transformEffectPlace;
        public GameObject fireEffectObject;
        public GameObject coldEffectObject;
        public GameObject electroEffectObject;
        public GameObject electroColdEffectObject;
        public GameObject electroFireEffectObject;
        public GameObject fireColdEffectObject;

        /// <summary>
        /// Digits from lowest are fire 1, cold 10, electro 100, fire+cold 1000, fire+electro 10000
        /// and cold+electro 100000; fire with cold+electro gives 100001, and all six give 111111.
        /// </summary>
        public int GetStatusInt()
        {
            int status = 0;
            if (statusFireEnabled)
            {
                status += 1;
            }
            if (statusColdEnabled)
            {
                status += 10;
            }
            if (statusElectroEnabled)
            {
                status += 100;
            }

            if (statusFireColdEnabled)
            {
                status += 1000;
            }
            if (statusFireElectroEnabled)
            {
                status += 10000;
            }
            if (statusColdElectroEnabled)
            {
                status += 100000;
            }
            return status;
        }
        public void AddStatusInt(int in_status)
        {
            // Zero changes nothing, and so does a negative number, whose remainders are never 1 or
            // more; flags already on stay on.
            if (in_status == 0)
            {
                return;
            }
            // A digit counts as set when it is 1 or more, so a 2 in a position also turns that
            // status on.
            if (in_status % 10 >= 1)
            {
                fireEffectObject.SetActive(true);
                statusFireEnabled = true;
            }
            // in_status / 10 is integer division, so RoundToInt gets an already truncated value;
            // 100001 / 10 = 10000, whose last digit 0 leaves cold off, while 110 / 10 = 11 turns
            // it on.
            if (Mathf.RoundToInt(in_status / 10) % 10 >= 1)
            {
                coldEffectObject.SetActive(true);
                statusColdEnabled = true;
            }
            if (Mathf.RoundToInt(in_status / 100) % 10 >= 1)
            {
                electroEffectObject.SetActive(true);
                statusElectroEnabled = true;
            }


            if (Mathf.RoundToInt(in_status / 1000) % 10 >= 1)
            {
                fireColdEffectObject.SetActive(true);
                statusFireColdEnabled = true;
            }

            if (Mathf.RoundToInt(in_status / 10000) % 10 >= 1)
            {
                electroFireEffectObject.SetActive(true);
                statusFireElectroEnabled = true;
            }

            // For 100001, 100001 / 100000 = 1, so the cold+electro object is shown.
            if (Mathf.RoundToInt(in_status / 100000) % 10 >= 1)
            {
                electroColdEffectObject.SetActive(true);
                statusColdElectroEnabled = true;
            }

            if (Mathf.RoundToInt(in_status / 1000) % 10 >= 1)
            {
                statusFireColdEnabled = true;
            }

            if (Mathf.RoundToInt(in_status / 10000) % 10 >= 1)
            {
                statusFireElectroEnabled = true;
            }



            // Reapplies the three single-status objects from their flags; a flag that is still off
            // hides its object.
            EffectFire(statusFireEnabled);
            EffectCold(statusColdEnabled);
            EffectElectro(statusElectroEnabled);
        }

        public void SetStatusInt(int in_status)
        {
            // For zero every effect object is hidden and every flag is cleared.
            if (in_status == 0)
            {
                fireEffectObject.SetActive(false);
                coldEffectObject.SetActive(false);
                electroEffectObject.SetActive(false);
                fireColdEffectObject.SetActive(false);
                electroFireEffectObject.SetActive(false);
                electroColdEffectObject.SetActive(false);
                // Called directly to clear all six flags after the objects are hidden.
                OnDisable();
                return;
            }
            // Every digit sets both its object and its flag, on or off, so the result depends only
            // on in_status; for example, 10 shows cold and hides the other five.
            if (in_status % 10 >= 1)
            {
                fireEffectObject.SetActive(true);
                statusFireEnabled = true;
            }
            else
            {
                fireEffectObject.SetActive(false);
                statusFireEnabled = false;
            }
            if (Mathf.RoundToInt(in_status / 10) % 10 >= 1)
            {
                coldEffectObject.SetActive(true);
                statusColdEnabled = true;
            }
            else
            {
                coldEffectObject.SetActive(false);
                statusColdEnabled = false;
            }
            if (Mathf.RoundToInt(in_status / 100) % 10 >= 1)
            {
                electroEffectObject.SetActive(true);
                statusElectroEnabled = true;
            }
            else
            {
                electroEffectObject.SetActive(false);
                statusElectroEnabled = false;
            }


            if (Mathf.RoundToInt(in_status / 1000) % 10 >= 1)
            {
                fireColdEffectObject.SetActive(true);
                statusFireColdEnabled = true;
            }
            else
            {
                fireColdEffectObject.SetActive(false);
                statusFireColdEnabled = false;
            }

            if (Mathf.RoundToInt(in_status / 10000) % 10 >= 1)
            {
                electroFireEffectObject.SetActive(true);
                statusFireElectroEnabled = true;
            }
            else
            {
                electroFireEffectObject.SetActive(false);
                statusFireElectroEnabled = false;
            }

            if (Mathf.RoundToInt(in_status / 100000) % 10 >= 1)
            {
                electroColdEffectObject.SetActive(true);
                statusColdElectroEnabled = true;
            }
            else
            {
                electroColdEffectObject.SetActive(false);
                statusColdElectroEnabled = false;
            }

            if (Mathf.RoundToInt(in_status / 1000) % 10 >= 1)
            {
                statusFireColdEnabled = true;
            }
            else
            {
                statusFireColdEnabled = false;
            }

            if (Mathf.RoundToInt(in_status / 10000) % 10 >= 1)
            {
                statusFireElectroEnabled = true;
            }
            else
            {
                statusFireElectroEnabled = false;
            }



            // Pushes the final flags to the objects again, with the paired statuses going through
            // Effect.
            EffectFire(statusFireEnabled);
            EffectCold(statusColdEnabled);
            EffectElectro(statusElectroEnabled);
            Effect(StatusEffectType.fire_cold, statusFireColdEnabled);
            Effect(StatusEffectType.fire_electro, statusFireElectroEnabled);
            Effect(StatusEffectType.cold_electro, statusColdElectroEnabled);

            Debug.Log("Sync in " + in_status);
        }

        /// <summary>
        /// Only the flags are cleared; the effect objects keep their active state until Start,
        /// SetStatusInt or Effect sets them, and GetStatusInt reports 0 meanwhile.
        /// </summary>
        private void OnDisable()
        {
            statusFireEnabled = false;
            statusColdEnabled = false;
            statusElectroEnabled = false;
            statusFireColdEnabled = false;
            statusFireElectroEnabled = false;
            statusColdElectroEnabled = false;
        }

        // Start is called before the first frame update
        void Start()
        {
            // Brings the objects in line with the flag values set in the Inspector.
            EffectFire(statusFireEnabled);
            EffectCold(statusColdEnabled);
            EffectElectro(statusElectroEnabled);
            Effect(StatusEffectType.fire_cold, statusFireColdEnabled);
            Effect(StatusEffectType.fire_electro, statusFireElectroEnabled);
            Effect(StatusEffectType.cold_electro, statusColdElectroEnabled);

        }

        /// <summary>
        /// Maps the type to its object and flag; with no object assigned the flag is left
        /// unchanged, and a type not listed here does nothing.
        /// </summary>
        public void Effect(StatusEffectType in_EffectType, bool in_enableEffect)
        {
            if (in_EffectType == StatusEffectType.fire)
            {
                if (fireEffectObject)
                {
                    fireEffectObject.SetActive(in_enableEffect);
                    statusFireEnabled = in_enableEffect;
                }

            }
            else if (in_EffectType == StatusEffectType.cold)
            {
                if (coldEffectObject)
                {
                    coldEffectObject.SetActive(in_enableEffect);
                    statusColdEnabled = in_enableEffect;
                }
            }
            else if (in_EffectType == StatusEffectType.electro)
            {
                if (electroEffectObject)
                {
                    electroEffectObject.SetActive(in_enableEffect);
                    statusElectroEnabled = in_enableEffect;
                }
            }
            else if (in_EffectType == StatusEffectType.fire_cold)
            {
                if (fireColdEffectObject)
                {
                    fireColdEffectObject.SetActive(in_enableEffect);
                    statusFireColdEnabled = in_enableEffect;
                }

            }
            else if (in_EffectType == StatusEffectType.fire_electro)
            {
                if (electroFireEffectObject)
                {
                    electroFireEffectObject.SetActive(in_enableEffect);
                    statusFireElectroEnabled = in_enableEffect;
                }
            }
            else if (in_EffectType == StatusEffectType.cold_electro)
            {
                if (electroColdEffectObject)
                {
                    electroColdEffectObject.SetActive(in_enableEffect);
                    statusColdElectroEnabled = in_enableEffect;
                }
            }
        }
        /// <summary>
        /// Toggles only the object; statusFireEnabled is not touched, so GetStatusInt still reports
        /// the flag's old value.
        /// </summary>
        public void EffectFire(bool in_enableEffect)
        {
            if (fireEffectObject)
            {
                fireEffectObject.SetActive(in_enableEffect);


            }
        }
        /// <summary>
        /// Like EffectFire, this changes the object only and leaves statusColdEnabled as it is.
        /// </summary>
        public void EffectCold(bool in_enableEffect)
        {
            if (coldEffectObject)
            {
                coldEffectObject.SetActive(in_enableEffect);
            }
        }
        public void EffectElectro(bool in_enableEffect)
        {
            if (electroEffectObject)
            {
                electroEffectObject.SetActive(in_enableEffect);
            }
        }
    }
}
