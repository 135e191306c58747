/// <summary>
/// Shows the end-of-day results sheet. DayEnded activates it and runs a coroutine that slides the
/// sheet and its labels in one after another with sounds, writes the signed day changes, and then
/// applies a happiness-based population change through the Game. After the sequence, pressing Y or
/// N hides the window and invokes OnFinished.
/// </summary>
public class DayResultsWindow : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField]
    private Game game;
    
    [UnityEngine.SerializeField]
    private UnityEngine.Transform mover;
    
    [UnityEngine.SerializeField]
    private UnityEngine.AudioClip paperSound;
    
    [UnityEngine.SerializeField]
    private UnityEngine.AudioClip resultSound;
    
    [UnityEngine.SerializeField]
    private UnityEngine.TextMesh  happyLabel;
    
    [UnityEngine.SerializeField]
    private UnityEngine.TextMesh  populationLabel;
    
    [UnityEngine.SerializeField]
    private UnityEngine.TextMesh  wealthLabel;

    [UnityEngine.SerializeField]
    private UnityEngine.TextMesh  resultLabel;

    [UnityEngine.SerializeField]
    private UnityEngine.TextMesh  dayNumLabel;

    [UnityEngine.SerializeField]
    private UnityEngine.Transform endLabel;

    /// <summary>
    /// Set only at the end of the reveal coroutine, so key presses during the animation are
    /// ignored.
    /// </summary>
    private bool waitingForInput = false;

    /// <summary>
    /// Invoked after the window is hidden. If it is null, dismissing only hides the window.
    /// </summary>
    public System.Action OnFinished;

    private void Awake()
    {
        this.gameObject.SetActive(false);
    }

    private void Update()
    {
        if (this.waitingForInput)
        {
            // Y and N dismiss the window the same way, and which key was pressed is not kept.
            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Y))
            {
                this.Advance();
            }

            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.N))
            {
                this.Advance();
            }
        }
    }

    private void Advance()
    {
        AudioManager.Instance.PlaySound2D(this.paperSound, 1f, 1f);

        this.waitingForInput = false;
        this.gameObject.SetActive(false);

        if (this.OnFinished != null)
        {
            this.OnFinished();
        }
    }

    public void DayEnded(int happyChange, int populationChange, int wealthChange, int dayNum)
    {
        this.gameObject.SetActive(true);
        AudioManager.Instance.PlaySound2D(this.paperSound, 1f, 1f);

        // The object is activated on the line before, because a coroutine cannot start on an
        // inactive object.
        this.StartCoroutine(this.DayEndedAsync(happyChange, populationChange, wealthChange, dayNum));
    }

    private System.Collections.IEnumerator DayEndedAsync(int happyChange, int populationChange, int wealthChange, int dayNum)
    {
        var green = new UnityEngine.Color(0f, 0.5f, 0f, 1f);
        // A positive change shows dark green and a negative one red. A zero change is overridden
        // to black.
        this.happyLabel.color = happyChange >= 0 ? green : UnityEngine.Color.red;
        if (happyChange == 0)
        {
            this.happyLabel.color = UnityEngine.Color.black;
        }

        this.populationLabel.color = populationChange >= 0 ? green : UnityEngine.Color.red;
        if (populationChange == 0 )
        {
            this.populationLabel.color = UnityEngine.Color.black;
        }

        this.wealthLabel.color = wealthChange >= 0 ? green : UnityEngine.Color.red;
        if (wealthChange == 0 )
        {
            this.wealthLabel.color = UnityEngine.Color.black;
        }
        
        // All labels are hidden first, so each appears only when its step of the reveal reaches
        // it.
        this.happyLabel.gameObject.SetActive(false);
        this.populationLabel.gameObject.SetActive(false);
        this.wealthLabel.gameObject.SetActive(false);
        this.resultLabel.gameObject.SetActive(false);
        this.dayNumLabel.gameObject.SetActive(false);
        this.endLabel.gameObject.SetActive(false);

        // The whole sheet drops in from 10 units above.
        this.JerkIn(this.mover, UnityEngine.Vector3.up * 10f, 0.5f);
        yield return new UnityEngine.WaitForSeconds(0.5f);

        this.dayNumLabel.text = "Day " + dayNum.ToString() + " complete!";
        this.dayNumLabel.gameObject.SetActive(true);
        this.JerkIn(this.dayNumLabel.transform, UnityEngine.Vector3.left, 0.5f);
        yield return new UnityEngine.WaitForSeconds(0.5f);
        
        // A non-negative value gets an explicit plus sign, so 0 reads "+0" and -3 reads "-3".
        this.populationLabel.text = "Population " + (populationChange >= 0 ? "+" + populationChange.ToString() : populationChange.ToString());
        this.populationLabel.gameObject.SetActive(true);
        this.JerkIn(this.populationLabel.transform, UnityEngine.Vector3.left, 0.5f);
        AudioManager.Instance.PlaySound2D(this.resultSound, 1f, 1f);
        yield return new UnityEngine.WaitForSeconds(0.3f);
        
        this.happyLabel.text = "Happiness " + (happyChange >= 0 ? "+" + happyChange.ToString() : happyChange.ToString());
        this.happyLabel.gameObject.SetActive(true);
        this.JerkIn(this.happyLabel.transform, UnityEngine.Vector3.left, 0.5f);
        AudioManager.Instance.PlaySound2D(this.resultSound, 1f, 1f);
        yield return new UnityEngine.WaitForSeconds(0.3f);
        
        this.wealthLabel.text = "Wealth " + (wealthChange >= 0 ? "+" + wealthChange.ToString() : wealthChange.ToString());
        this.wealthLabel.gameObject.SetActive(true);
        this.JerkIn(this.wealthLabel.transform, UnityEngine.Vector3.left, 0.5f);
        AudioManager.Instance.PlaySound2D(this.resultSound, 1f, 1f);
        yield return new UnityEngine.WaitForSeconds(1f);
        
        // The city's total happiness decides the outcome, not the day's change, with 100 as the
        // break-even point.
        if (this.game.CityHappiness >= 100)
        {
            this.resultLabel.text = "People are happy, \nthe city is growing!";
            this.resultLabel.gameObject.SetActive(true);
            // The gain is half the surplus over 100 plus a random int from -1 to 3, clamped to
            // 1–50. For example, happiness 120 gives a gain of 9 to 13.
            this.game.ChangePopulation(UnityEngine.Mathf.Clamp((game.CityHappiness - 100) / 2 + UnityEngine.Random.Range(-1, 4), 1, 50));
        }
        else
        {
            this.resultLabel.text = "People are sad, \nthe city is shrinking!";
            this.resultLabel.gameObject.SetActive(true);
            // The loss mirrors the gain with a random term from -2 to 1. For example, happiness 80
            // gives a loss of 8 to 11.
            this.game.ChangePopulation(-UnityEngine.Mathf.Clamp((100 - game.CityHappiness) / 2 + UnityEngine.Random.Range(-2, 2), 1, 50));
        }
        this.JerkIn(this.resultLabel.transform, UnityEngine.Vector3.left, 0.5f);
        yield return new UnityEngine.WaitForSeconds(0.4f);

        this.endLabel.gameObject.SetActive(true);
        this.JerkIn(this.endLabel, UnityEngine.Vector3.left, 0.5f);

        yield return new UnityEngine.WaitForSeconds(0.5f);

        this.waitingForInput = true;
    }

    /// <summary>
    /// Jumps the transform by amt, then tweens it back to its starting position with a quartic
    /// ease-out, so it appears to slide in from that offset.
    /// </summary>
    private void JerkIn(UnityEngine.Transform t, UnityEngine.Vector3 amt, float time)
    {
        t.position += amt;
        Go.to(t, time, new GoTweenConfig()
            .position(t.position - amt, false)
            .setEaseType(GoEaseType.QuartOut)
        );
    }
}
