/*
 * A trigger that arms once, when a Player-tagged collider enters while the linked LivingForm still
 * has health. It plays an optional warning sound, shows the warning object and, after delay
 * seconds, kills the LivingForm and deactivates itself.
 */
using UnityEngine;

namespace dalvinia {
    public class ExplosiveMineCollider : MonoBehaviour {
        public float delay = 1f;
        public LivingForm livingForm;
        public GameObject warningObject;

        [FMODUnity.EventRef]
	    public string FMODEvent_Prepare;
	    FMOD.Studio.EventInstance eventInstance_Prepare;

        bool triggered = false;

        // Start is called before the first frame update
        void Start() {
            // With no event path the instance stays unset, so isValid below fails and the sound is
            // skipped.
            if(FMODEvent_Prepare.Length > 0) {
                eventInstance_Prepare = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_Prepare);
            }
        }

        private void OnTriggerEnter(Collider other) {
            if (triggered)
                return;
            if (livingForm.health <= 0)
                return;
            if (other.CompareTag("Player")) {
                // Set before anything else so later entries during the countdown return at the
                // first check.
                triggered = true;
                

                if(eventInstance_Prepare.isValid()) {
                    eventInstance_Prepare.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(this.transform.gameObject));
                    eventInstance_Prepare.start();
                }
                if(warningObject) {
                    warningObject.SetActive(true);
                }
                // Invoke finds the method by this name string, so renaming DelayedExplosion also
                // means changing the string.
                Invoke("DelayedExplosion", delay);
            }
        }

        void DelayedExplosion() {
            if(warningObject) {
                warningObject.SetActive(false);
            }
            // Health is zeroed first, and DamageTaken is then given 999 with the LivingForm itself
            // as the source.
            livingForm.health = 0;
            livingForm.DamageTaken(999f, livingForm);
            this.gameObject.SetActive(false);
            
        }
    }
}
