/*
 * Adds to the number display a stack of coin objects, one per 5 wealth, that appear or vanish as
 * the value changes. Each SetValue restarts CoinDropAsync, which steps coinValue toward trueValue.
 * The first call places coins at once; later calls add or remove them one at a time, 0.05 s apart.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class WealthDisplay : StatDisplay
{
	[SerializeField] private Transform coinList;
	[SerializeField] private AudioClip coinImpactSound;

	private int coinValue = 0;
	private List<Transform> coinTransforms = new List<Transform> ();
	private int coinIndex = 0;
	private List<Vector3> coinRestPositions;
	private Coroutine coinDrop;

	bool firstSet = true;

	private void Awake ()
	{
		// GetComponentsInChildren includes coinList itself, so it is removed; the coins are then
		// sorted by height so the lowest fills first.
		coinTransforms.AddRange (coinList.GetComponentsInChildren<Transform> ());
		coinTransforms.Remove (coinList.transform);
		for (int i = 0; i < coinTransforms.Count; i++) {
			coinTransforms [i].gameObject.SetActive (false);
		}
		coinTransforms = coinTransforms.OrderBy (x => x.localPosition.y).ToList ();
		coinRestPositions = coinTransforms.Select (x => x.localPosition).ToList ();
	}

	public override void SetValue (int amt)
	{
		base.SetValue(amt);

		if (coinDrop != null) {
			StopCoroutine (coinDrop);
		}
		coinDrop = StartCoroutine (CoinDropAsync ());
	}

	IEnumerator CoinDropAsync ()
	{
		int wealthPerCoin = 5;

		// coinValue moves in steps of 5 and stops within 5 of trueValue: going from 0 to 12 adds
		// two coins, and then going to 3 removes one, leaving coinValue at 5.
		while (coinValue <= trueValue - wealthPerCoin) {
			coinValue = Mathf.Min (trueValue, coinValue + wealthPerCoin);
			if (coinValue > 0) {
				AddCoin (firstSet);
				if (!firstSet) {
					yield return new WaitForSeconds (0.05f);
				}
			}
		}

		while (coinValue >= trueValue + wealthPerCoin) {
			coinValue = Mathf.Max (trueValue, coinValue - wealthPerCoin);
			// A coin is removed only when the value falls below what the visible coins stand for,
			// so steps beyond the stack's capacity or below zero remove nothing.
			if (coinValue >= 0 && coinValue < coinIndex * wealthPerCoin) {
				RemoveCoin ();
				if (!firstSet) {
					yield return new WaitForSeconds (0.05f);
				}
			}
		}

		firstSet = false;
	}

	void AddCoin (bool instant)
	{
		float separation = 20;
		// At most coinTransforms.Count - 1 coins are shown; beyond that, coinIndex stops rising.
		if (coinIndex < coinTransforms.Count - 1) {
			Go.killAllTweensWithTarget (coinTransforms [coinIndex]);
			coinTransforms [coinIndex].gameObject.SetActive (true);
			coinTransforms [coinIndex].localEulerAngles = Vector3.forward * Random.Range (-30f, 30f);
			if (!instant) {
				coinTransforms [coinIndex].localPosition = coinRestPositions [coinIndex] + Vector3.up * separation;
				Go.to (coinTransforms [coinIndex], 2, new GoTweenConfig ().localPosition (coinRestPositions [coinIndex]).setEaseType (GoEaseType.BounceOut));
				Invoke ("CoinImpact", Random.Range (0.7f, 0.8f));
			}
			coinIndex++;
		}
	}

	void CoinImpact ()
	{
		AudioManager.Instance.PlaySound2D (coinImpactSound, 2, Random.Range (1f, 1.15f));
	}

	void RemoveCoin ()
	{
		if (coinIndex > 0) {
			coinIndex--;
			Go.killAllTweensWithTarget (coinTransforms [coinIndex]);
			coinTransforms [coinIndex].gameObject.SetActive (false);
		}
	}
}
