/*
 * Swaps an intact crate model for a broken one whenever the inspector flag isDestroy changes, with
 * Update noticing the change by comparing it with a private copy. On destruction each part is
 * pushed outward from centre with random spin and gets colliders and gravity. DoHide then waits
 * partsSleepTime, freezes the parts and lets them drift downward without collision, and Disable
 * hides the broken model ten seconds later. Turning the flag off puts every part back at its
 * starting local pose and stops the pending DoHide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CrateFX : MonoBehaviour
{
    #region Vars

    public List<Rigidbody> rigidbodys;
    public Transform centre;
    public GameObject whole;
    public GameObject destroy;

    public float forceExplode;
    public float forceDown = 1.0f;
    public float partsSleepTime;

    public bool isDestroy;

    private bool l_isDestroy;
    List<CratePart> crateParts = new List<CratePart>();

    private Coroutine doHideCor;
    private Coroutine doDisableCor;

    #endregion

    #region Methods

    private void Start()
    {
        crateParts.Clear();

        foreach (Rigidbody item in rigidbodys)
        {
            // Each part records its local pose here, so a later reset returns it to where it stood
            // at Start.
            crateParts.Add(new CratePart(item, forceDown));
        }

        // Setting the copy opposite to the flag makes the first Update apply the current state, so
        // exactly one model is active from the start.
        l_isDestroy = !isDestroy;
    }

    private void Update()
    {
        if (l_isDestroy != isDestroy)
        {
            SwapGO(isDestroy);

            if (isDestroy)
            {
                foreach (CratePart cp in crateParts)
                {
                    cp.AddForce(centre, forceExplode);
                    cp.EnableCol();
                }

                // Stopping the running timer first keeps a repeated destruction from leaving two
                // hide timers running.
                if (doHideCor != null) StopCoroutine(doHideCor);
                doHideCor = StartCoroutine(DoHide());
            }
            else
            {
                foreach (CratePart cp in crateParts)
                {
                    cp.SetStartPos();
                }

                if (doHideCor != null) StopCoroutine(doHideCor);
            }

            l_isDestroy = isDestroy;
        }
    }

    private void SwapGO(bool value)
    {
        whole.SetActive(!value);
        destroy.SetActive(value);
    }

    IEnumerator DoHide()
    {
        // A Disable timer left from an earlier destruction is cancelled so it cannot hide the
        // broken model in the middle of this one.
        if (doDisableCor != null) StopCoroutine(doDisableCor);
        doDisableCor = null;

        yield return new WaitForSeconds(partsSleepTime);

        foreach (CratePart cp in crateParts)
        {
            cp.DisableCol();
        }

        doHideCor = null;
        doDisableCor = StartCoroutine(Disable());
    }

    IEnumerator Disable()
    {
        yield return new WaitForSeconds(10f);

        destroy.SetActive(false);
    }

    #endregion

    #region Structs

    public class CratePart
    {
        public Transform            tr;
        public Rigidbody            rb;
        public BoxCollider          colB;
        public MeshCollider         colM;
        public Vector3              startPos;
        public Quaternion           startRot;

        public float forceDown = 1.0f;

        public CratePart(Rigidbody _rb, float _fD)
        {
            forceDown = _fD;

            rb = _rb;
            tr = rb.transform;
            // Either collider may be absent; EnableCol and DisableCol check each one before using
            // it.
            colB = tr.gameObject.GetComponent<BoxCollider>();
            colM = tr.gameObject.GetComponent<MeshCollider>();
            startPos = tr.localPosition;
            startRot = tr.localRotation;
        }

        public void SetStartPos()
        {
            StopVelocity();

            tr.localPosition = startPos;
            tr.localRotation = startRot;
        }

        public void AddForce(Transform from, float force)
        {
            // The push points from centre to the part, e.g. a part at (1,0,0) with centre at the
            // origin gets (force,0,0); a part sitting exactly on centre normalizes to zero and
            // gets no push.
            rb.AddForce((tr.position - from.position).normalized * force);

            float x = Random.Range(-1.0f, 1.0f);
            float y = Random.Range(-1.0f, 1.0f);
            float z = Random.Range(-1.0f, 1.0f);

            // Normalizing the random axis keeps the torque size equal to force whatever values
            // were drawn.
            Vector3 torqueForce = new Vector3(x, y, z).normalized;
            rb.AddTorque(torqueForce * force);
        }

        public void StopVelocity()
        {
            rb.angularVelocity = Vector3.zero;
            rb.velocity = Vector3.zero;
        }

        public void DisableCol()
        {
            StopVelocity();

            if (colB) colB.enabled = false;
            if (colM) colM.enabled = false;

            // With gravity and drag off, the single downward force leaves the part with a steady
            // slow downward drift.
            rb.useGravity = false;
            rb.drag = 0;
            rb.AddForce(Vector3.down * forceDown);
        }

        public void EnableCol()
        {
            if (colB) colB.enabled = true;
            if (colM) colM.enabled = true;

            rb.useGravity = true;
            rb.drag = 0.1f;
        }
    }

    #endregion
}
