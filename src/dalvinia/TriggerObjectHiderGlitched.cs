/*
 * Hides one object with a glitch transition while the real player is inside a trigger and shows it
 * again when the player leaves. OnEnable caches the renderers under the graphics root along with
 * their materials. The trigger callbacks start the Effect coroutine, which swaps those renderers
 * to a shared glitch material and animates its cut-off value. It then either deactivates the
 * object or puts the cached materials back. Each start stops the previous coroutine, so at most
 * one Effect drives the material at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace dalvinia
{
    // switch on/off for various local objects, triggered by another object

    /// <summary>
    /// Обертка над триггером
    /// Можно сделать переход между двумя объектами через глитч шейдер
    /// </summary>
    public class TriggerObjectHiderGlitched : MonoBehaviour
    {
        public GameObject objectToHide;

        /// <summary>
        /// граф объекты которые нужно будет глючить для эффекта перехода
        /// </summary>
        public Transform graphicObjectsTransform;
        public Material glitchEffectMaterial;
        /// <summary>
        /// Parallel lists: material entry i belongs to object entry i, and a null material marks a
        /// renderer the transition leaves untouched.
        /// </summary>
        List<GameObject> objectsToControlEffect;
        List<Material> objectsToControlEffectMaterials;

        public bool hideOnTrigger = true;
        /// <summary>
        /// Counts overlapping player colliders, so the object is shown again only once the count
        /// drops to zero or below.
        /// </summary>
        int enterCounter;
        Coroutine corEffect;

        /// <summary>
        /// длительность эффекта перехода
        /// </summary>
        public float glitchTime = 1;

        private void OnEnable()
        {
            objectsToControlEffect = new List<GameObject>();
            objectsToControlEffectMaterials = new List<Material>();
            Transform[] ts = graphicObjectsTransform.GetComponentsInChildren<Transform>();
            foreach (var t in ts)
            {
                Renderer r = t.GetComponent<Renderer>();
                
                if(r)
                {
                    objectsToControlEffect.Add(t.gameObject);

                    // Renderers tagged ObjectHider get a null entry, so they are never swapped to
                    // the glitch material.
                    if(t.gameObject.CompareTag("ObjectHider") == false)
                    {
                        objectsToControlEffectMaterials.Add(r.material);

                    }
                    else
                    {
                        objectsToControlEffectMaterials.Add(null);
                    }
                }
            }
        }

        void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                var stats = other.GetComponent<CharacterStats>();
                if(stats.itIsNotRealPlayer == false)
                {
                    enterCounter++;
                    if (corEffect != null)
                        StopCoroutine(corEffect);
                    corEffect = StartCoroutine(Effect(true));
                }


            }
        }

        void OnTriggerExit(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                var stats = other.GetComponent<CharacterStats>();
                if (stats.itIsNotRealPlayer == false)
                {
                    enterCounter--;

                    // back to normal
                    if (enterCounter <= 0)
                    {
                        if (corEffect != null)
                            StopCoroutine(corEffect);

                        corEffect = StartCoroutine(Effect(false));
                    }

                }
                
            }
        }

        IEnumerator Effect(bool hide)
        {
            if(hide == false)
            {
                // The object is reactivated first, so it is visible while the glitch fades out.
                objectToHide.SetActive(true);
            }

            for (int i = 0; i < objectsToControlEffect.Count; i++)
            {
                if(objectsToControlEffectMaterials[i] != null)
                {
                    Renderer r = objectsToControlEffect[i].GetComponent<Renderer>();
                    if (r)
                    {
                        // Every swapped renderer shares this one material, so each SetFloat below
                        // drives all of them together.
                        r.material = glitchEffectMaterial;
                    }
                }
                
            }

            float time = glitchTime;
            if (hide == false)
            {
                // Showing lasts half as long, and the cut-off falls from about 0.5 toward 0: with
                // glitchTime 2, time starts at 1, giving 1/2 × 1 = 0.5.
                time = glitchTime / 2f;
            }

            while (time > 0)
            {
                time -= Time.smoothDeltaTime;

                // When hiding, the value rises from 0 toward 1: with glitchTime 1 and 0.75 left,
                // it is 1 - 0.75 = 0.25.
                if(hide)
                    glitchEffectMaterial.SetFloat("_CutOffValue", 1 - 1/glitchTime * time );
                else
                {
                    glitchEffectMaterial.SetFloat("_CutOffValue", 1 / glitchTime * time);

                }

                yield return new WaitForEndOfFrame();
            }

            if (hide)
            {
                objectToHide.SetActive(false);
            }


            // After hiding, the renderers keep the glitch material; only the show path puts the
            // cached materials back.
            if(hide == false)
            {
                for (int i = 0; i < objectsToControlEffect.Count; i++)
                {
                    if (objectsToControlEffectMaterials[i] != null)
                    {
                        Renderer r = objectsToControlEffect[i].GetComponent<Renderer>();
                        if (r)
                        {
                            r.material = objectsToControlEffectMaterials[i];
                        }
                    }
                }
            }
        }
    }
}
