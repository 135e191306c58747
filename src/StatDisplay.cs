/*
 * Shows an integer that counts toward each new value instead of jumping to it, drawn black when
 * zero or above and red when negative.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class StatDisplay : MonoBehaviour {

    [SerializeField] private TextMesh textDisplay;

    int lastAmount = 0;
	protected int trueValue = 0;
    Coroutine counting;

	public virtual void SetValue(int amt)
    {
		trueValue = amt;
        if (counting != null) { StopCoroutine(counting); }
        counting = StartCoroutine(SetValueAsync(amt));
    }

    IEnumerator SetValueAsync(int amt)
    {
        int thisAmt = lastAmount;
        // lastAmount takes the target at once, so an interrupted count restarts from the previous
        // target, not from the number shown.
        lastAmount = amt;

        // Halves the gap every 0.05 s until it is 2 or less, then shows the exact value: from 0 to
        // 100 it shows 50, 75, 87, 93, 96, 98, then 100.
        while (Mathf.Abs(thisAmt - amt) > 2)
        {
            if (thisAmt < amt) { thisAmt += (amt - thisAmt) / 2; }
            if (thisAmt > amt) { thisAmt -= (thisAmt - amt) / 2; }

            textDisplay.text = thisAmt.ToString();
            textDisplay.color = (thisAmt >= 0) ? Color.black : Color.red;
            yield return new WaitForSeconds(0.05f);
        }
        yield return null;

        textDisplay.text = amt.ToString();
        textDisplay.color = (amt >= 0) ? Color.black : Color.red;
    }
}
