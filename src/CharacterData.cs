/// <summary>
/// Holds one character's presentation data as a ScriptableObject asset: a sprite, the color and
/// text of its name, and a voice pitch range. All values are set in the inspector and read through
/// getter-only properties.
/// </summary>
public class CharacterData : UnityEngine.ScriptableObject
{
	[UnityEngine.SerializeField]
    private UnityEngine.Sprite  sprite;
	
	[UnityEngine.SerializeField]
    private UnityEngine.Color   nameColor     = UnityEngine.Color.black;
	
    [UnityEngine.SerializeField]
    private string              characterName = string.Empty;

    [UnityEngine.Range(0.3f, 5f)]
    [UnityEngine.SerializeField]
    private float               voicePitchMin = 1f;
    
    /// <summary>
    /// Both pitch bounds are limited to 0.3–5 by their inspector sliders and default to 1, so pitch
    /// stays fixed until they are changed.
    /// </summary>
    [UnityEngine.SerializeField]
    [UnityEngine.Range(0.3f, 5f)]
    private float               voicePitchMax = 1f;

    public UnityEngine.Sprite Sprite
    {
        get
        {
            return this.sprite;
        }
    }

    public UnityEngine.Color NameColor
    {
        get
        {
            return this.nameColor;
        }
    }

    public string CharacterName
    {
        get
        {
            return this.characterName;
        }
    }

    public float VoicePitchMin
    {
        get
        {
            return this.voicePitchMin;
        }
    }

    public float VoicePitchMax
    {
        get
        {
            return this.voicePitchMax;
        }
    }
}
