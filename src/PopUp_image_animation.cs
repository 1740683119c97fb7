/*
 * Drives a popup's Animator through its "Enter" and "Exit" triggers. Each enable collapses the
 * object to zero scale and, after initDelay seconds of real time, fires "Enter". The Animator runs
 * in unscaled time, so the popup still animates while Time.timeScale is zero. When animateOnEnable
 * starts false, the first enter is started from Start instead; OnDisable sets it back to true, so
 * every later enable animates from OnEnable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopUp_image_animation : MonoBehaviour
{

    /// <summary>
    /// Only the first popup to wake is stored; later ones leave it unchanged.
    /// </summary>
    public static PopUp_image_animation instance;

    private Animator animator;

    public bool DoscaleZeroOndisable;

    public float initDelay = 0.5f;

    public bool animateOnEnable = true;

    void Awake()
    {

        if (instance == null)
            instance = this;// Using this object as Singletone for that class
        if (GetComponent<Animator>())
        {
            animator = GetComponent<Animator>();
        }
        else
        {
            // Without an Animator the component disables and removes itself, since every other
            // method uses animator; disabled, its OnEnable and Start do not run before the Destroy.
            enabled = false;
            Destroy(GetComponent<PopUp_image_animation>());
        }
    }

    void Start()
    {
        if (!animateOnEnable)
        {
            StartCoroutine(EnterAfterDelay());
        }
    }

    void OnEnable()
    {
        // Zero X and Y scale hide the popup until the Enter animation scales it up; Z stays 1.
        transform.localScale = new Vector3(0, 0, 1);
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        if (animateOnEnable)
        {
            StartCoroutine(EnterAfterDelay());
        }
    }

    void ExitInitState()
    {
        animator.SetTrigger("Exit");
    }

    void GameController_OnPopUpObjectDespawn()
    {
        if (animator != null)
        {
            animator.SetTrigger("Exit");
        }
    }

    private void OnDisable()
    {
        this.transform.localScale = new Vector3(0, 0, 1);
        animateOnEnable = true;
    }

    public void StateExit()
    {
        animator.SetTrigger("Exit");
    }

    IEnumerator exitstate()
    {
        // Waits three scaled seconds, so a zero timeScale delays the Exit trigger, unlike the
        // realtime delay in EnterAfterDelay.
        yield return new WaitForSeconds(3);
        animator.SetTrigger("Exit");
    }

    IEnumerator EnterAfterDelay()
    {
        yield return new WaitForSecondsRealtime(initDelay);
        EnterInitState();
    }

    void EnterInitState()
    {
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;

        TriggerState("Enter");
    }

    void TriggerState(string state)
    {
        animator.SetTrigger(state);
    }
}
