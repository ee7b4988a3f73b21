/*
 * Forwards each animator parameter change to every Animator in the animators array, so all of them
 * receive the same name and value. Entries that are null or destroyed are skipped.
 */
using UnityEngine;

namespace dalvinia
{
    public class CharacterAnimation : MonoBehaviour
    {
        public Animator[] animators;

        public void SetFloat(string to, float value)
        {
            foreach (Animator a in animators)
            {
                if(a)
                    a.SetFloat(to, value);
            }
        }
        public void SetBool(string to, bool value)
        {
            foreach (Animator a in animators)
            {
                if (a)
                    a.SetBool(to, value);
            }
        }
        public void SetInteger(string to, int value)
        {
            foreach (Animator a in animators)
            {
                if(a)
                a.SetInteger(to, value);

            }
        }
        /// <summary>
        /// A trigger set this way stays set on each animator until that animator's own state
        /// machine consumes it.
        /// </summary>
        public void SetTrigger(string to)
        {
            foreach (Animator a in animators)
            {
                if (a)
                    a.SetTrigger(to);
            }
        }
    }
}
