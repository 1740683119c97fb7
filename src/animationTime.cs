/*
 * Turns on this object's Animator DelayTime seconds after Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class animationTime : MonoBehaviour {

    public float DelayTime;
    IEnumerator animatorStatus()
    {
        yield return new WaitForSeconds(DelayTime);
        GetComponent<Animator>().enabled = true;
    }
	// Use this for initialization
	void Start () {

        StartCoroutine(animatorStatus());
	}
}
