/// <summary>
/// Shows a floating stat indicator. Launch picks the icon for the stat type and writes the signed
/// amount, then a coroutine lifts the object, holds it, slides it off to the left and destroys it.
/// </summary>
public class Floater : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField]
    private UnityEngine.SpriteRenderer spriteRenderer;
    
    [UnityEngine.SerializeField]
    private UnityEngine.TextMesh       textMesh;
	
    [UnityEngine.SerializeField]
    private UnityEngine.Sprite         happinessSprite;
	
    [UnityEngine.SerializeField]
    private UnityEngine.Sprite         wealthSprite;
	
    [UnityEngine.SerializeField]
    private UnityEngine.Sprite         populationSprite;
	
	public void Launch(StatTypes statType, int amt)
    {
        // Any other stat type leaves the sprite that is already assigned.
        if (statType == StatTypes.Happiness)
        {
            this.spriteRenderer.sprite = this.happinessSprite;
        }
        else if (statType == StatTypes.Wealth)
        {
            this.spriteRenderer.sprite = this.wealthSprite;
        }
        else if (statType == StatTypes.Population)
        {
            this.spriteRenderer.sprite = this.populationSprite;
        }

        // Zero falls into the else branch and shows as a red "0" with no sign.
        if (amt > 0)
        {
            this.textMesh.color = UnityEngine.Color.black;
            this.textMesh.text = "+" + amt.ToString();
        }
        else
        {
            this.textMesh.color = UnityEngine.Color.red;
            this.textMesh.text = amt.ToString();
        }

        this.StartCoroutine(this.LaunchAsync());
    }

    private System.Collections.IEnumerator LaunchAsync()
    {
        Go.to(this.transform, 1f, new GoTweenConfig()
            .position(this.transform.position + UnityEngine.Vector3.up * 2f, false)
            .setEaseType(GoEaseType.QuartOut)
        );

        // This wait includes the 1-second rise, so the indicator rests about 2 seconds.
        yield return new UnityEngine.WaitForSeconds(3f);
        
        Go.to(this.transform, 1f, new GoTweenConfig()
            .position(this.transform.position + UnityEngine.Vector3.left * 5f, false)
            .setEaseType(GoEaseType.QuartIn)
        );

        yield return new UnityEngine.WaitForSeconds(1f);

        // Destroyed once the 1-second exit tween ends, so a Floater is used for only one launch.
        UnityEngine.Object.Destroy(this.gameObject);
    }
}
