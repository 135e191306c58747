/*
 * Brings a visitor in from the right, reports arrival through OnReady, sways gently while in, and
 * leaves to the right before destroying itself. Game subscribes to OnReady before calling SendIn
 * and calls SendOut when the visit ends.
 */
using UnityEngine;
using System.Collections;
using System;

public class NPC : MonoBehaviour
{
	public const float RIGHT_POS = 27;
	public const float LEFT_POS = 11.5f;

	[SerializeField] private SpriteRenderer spriteRenderer;

	public Action OnReady;
    private bool isIn = false;

	void Update ()
    {
		if (isIn) {
			// Idle sway of up to 1 degree; realtimeSinceStartup does not depend on the time scale.
			transform.localEulerAngles = Vector3.forward * Mathf.Sin (Time.realtimeSinceStartup * 2f) * 1f;
		}
	}

	public void SendIn (Sprite visual)
	{
		spriteRenderer.sprite = visual;
		spriteRenderer.flipX = false;
		transform.position = Vector3.right * RIGHT_POS;
		StartCoroutine (SendInAsync());
	}

	IEnumerator SendInAsync()
    {
        Go.to(transform, 2, new GoTweenConfig().position(Vector3.right * LEFT_POS).setEaseType(GoEaseType.Linear));
        // OnReady fires only after the 2-second wobble, matching the 2 seconds passed to Go.to.
        yield return StartCoroutine(Wobble(2));
        isIn = true;
		if (OnReady != null) {
			OnReady ();
		}
    }

	public void SendOut ()
	{
		isIn = false;
		// Stopping coroutines first means an NPC sent out mid-arrival never fires OnReady.
		StopAllCoroutines ();
		Go.killAllTweensWithTarget (transform);
		spriteRenderer.flipX = true;

		StartCoroutine (SendOutAsync ());
	}

	IEnumerator SendOutAsync()
	{
		Go.to(transform, 2, new GoTweenConfig().position(Vector3.right * RIGHT_POS).setEaseType(GoEaseType.Linear));
		yield return StartCoroutine(Wobble(2));

		yield return new WaitForSeconds (0.5f);
		Destroy (gameObject);
	}

	IEnumerator Wobble(float secs)
	{
		float time = secs;
		while(time > 0)
		{
			// Swings up to 5 degrees, five times faster than the idle sway, for secs seconds of
			// game time.
			transform.localEulerAngles = Vector3.forward * Mathf.Sin(Time.realtimeSinceStartup*10f)*5f;
			time-= Time.deltaTime;
			yield return null;
		}
	}
}
