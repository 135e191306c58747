/// <summary>
/// Animates a city reveal made of three UI fill images and three cover transforms. SetAmount takes
/// a target from 0 to 1 and starts a coroutine that steps the shared currentAmt toward it each
/// frame. The left and right fills follow that value and the upward fill shows only its upper half,
/// while each cover moves between its min and max markers by its matching fill.
/// </summary>
public class CityDisplay : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField]
    private UnityEngine.UI.Image leftWipe;

    [UnityEngine.SerializeField]
	private UnityEngine.UI.Image rightWipe;
    
    [UnityEngine.SerializeField]
    private UnityEngine.UI.Image upWipe;
    
    [UnityEngine.SerializeField]
    private UnityEngine.Transform leftCover;

    [UnityEngine.SerializeField]
	private UnityEngine.Transform leftCoverMin;
    
    [UnityEngine.SerializeField]
    private UnityEngine.Transform leftCoverMax;
    
    [UnityEngine.SerializeField]
    private UnityEngine.Transform rightCover;

    [UnityEngine.SerializeField]
	private UnityEngine.Transform rightCoverMin;
    
    [UnityEngine.SerializeField]
    private UnityEngine.Transform rightCoverMax;
    
    [UnityEngine.SerializeField]
    private UnityEngine.Transform upCover;

    [UnityEngine.SerializeField]
	private UnityEngine.Transform upCoverMin;
    
    [UnityEngine.SerializeField]
    private UnityEngine.Transform upCoverMax;

    /// <summary>
    /// Kept across calls, so a new animation starts from wherever the last one stopped.
    /// </summary>
    private float currentAmt = 0f;
    private bool isFirst = true;

    private void Awake()
    {
        // Covers start at their min markers to match empty fills before the first SetAmount.
        this.leftCover.position = this.leftCoverMin.position;
        this.rightCover.position = this.rightCoverMin.position;
        this.upCover.position = this.upCoverMin.position;
    }

    public void SetAmount(float amt)
    {
        // Stopping the running animation first keeps two coroutines from stepping currentAmt in
        // opposite directions.
        this.StopAllCoroutines();
        this.StartCoroutine(this.LerpToAmount(amt));
    }

    private System.Collections.IEnumerator LerpToAmount(float targ)
    {
        // The first call moves at 10 per second, so going from 0 to 1 takes about 0.1 s. Later
        // calls move at 0.04 per second, so going from 0.2 to 0.5 takes 7.5 s.
        float speed = isFirst ? 10f : 0.04f;
        this.isFirst = false;

        while (UnityEngine.Mathf.Abs(currentAmt - targ) > 0.001f)
        {
            if (this.currentAmt < targ)
            {
                this.currentAmt = UnityEngine.Mathf.Min(targ, this.currentAmt + UnityEngine.Time.deltaTime * speed);
            }
            if (this.currentAmt > targ)
            {
                this.currentAmt = UnityEngine.Mathf.Max(targ, this.currentAmt - UnityEngine.Time.deltaTime * speed);
            }

            this.leftWipe.fillAmount = this.currentAmt;
            this.rightWipe.fillAmount = this.currentAmt;
            // Rescales the upper half: 0.5 or below gives 0, 0.75 gives 0.5, and 1 gives 1.
            this.upWipe.fillAmount = this.currentAmt > 0.5f ? (this.currentAmt - 0.5f) * 2 : 0f;

            this.leftCover.position = UnityEngine.Vector3.Lerp(
                this.leftCoverMin.position,
                this.leftCoverMax.position,
                this.leftWipe.fillAmount
            );
            this.rightCover.position = UnityEngine.Vector3.Lerp(
                this.rightCoverMin.position,
                this.rightCoverMax.position,
                this.rightWipe.fillAmount
            );
            this.upCover.position = UnityEngine.Vector3.Lerp(
                this.upCoverMin.position,
                this.upCoverMax.position,
                this.upWipe.fillAmount
            );
            this.upCover.gameObject.SetActive(this.currentAmt < 0.99f);

            yield return null;
        }
    }
}
