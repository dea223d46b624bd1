/*
 * Tutorial speech box. Each frame, while the tutorial is on and the box has a position, it copies
 * the current tutorial text into the label. Each physics step it jitters the second character
 * texture with Perlin noise, which fades out after a shake. Setting m_state shows only the texture
 * whose index matches the state.
 */
using UnityEngine;

public class ScreenTutorialBox : ScreenBase
{

    [Header("ScreenTutorialBox:")]
    public UILabel m_label;
    public UIWidget m_wisey;
    public UITexture[] m_wiseyTextures;
    public UITutorialBoxPosition m_tutorial;
    
    float m_magnitude;
    float m_timer;

    [SerializeField]
    private WiseyState _state;
    public WiseyState m_state
    {
        get { return _state; }
        set
        {
            // Textures are toggled only when the state changes; texture i is active when i equals
            // the state's integer value.
            if (_state != value)
            {
                _state = value;
                for (int i = 0; i < m_wiseyTextures.Length; i++)
                {
                    NGUITools.SetActive(m_wiseyTextures[i].gameObject, i == (int)_state);
                }
            }
        }
    }
    
    void Update()
    {
        if (ManagerTutorial.instance.GetCurStatus() == TutorialStatus.On && m_tutorial.m_position != BoxPosition.None) {
			m_label.text = ManagerTutorial.instance.GetTutorialLocalization();
		}
    }

    void FixedUpdate()
    {
        NoiseWisey();
    }

    public void NoiseWisey()
    {
        float delta = Time.deltaTime;
        Vector2 noise = Vector2.zero;
        // Wisey Noise
        if (m_magnitude != 0)
        {
            // Perlin output in 0..1 is mapped to -1..1 and scaled by magnitude times 4. Right
            // after a shake (magnitude 2), the offset spans up to ±8.
            noise.x = (Mathf.PerlinNoise(m_timer, 0f) * 2f - 1f) * m_magnitude * 4f;
            noise.y = (Mathf.PerlinNoise(0f, m_timer) * 2f - 1f) * m_magnitude * 4f;
        }

        // Reposition
        m_wiseyTextures[1].topAnchor.absolute = Mathf.RoundToInt(noise.y);
        // Top and bottom get the same offset, and so do left and right, so the texture moves
        // without resizing.
        m_wiseyTextures[1].bottomAnchor.absolute = Mathf.RoundToInt(noise.y);
        m_wiseyTextures[1].leftAnchor.absolute = Mathf.RoundToInt(noise.x);
        m_wiseyTextures[1].rightAnchor.absolute = Mathf.RoundToInt(noise.x);

        // Perlin Noise Animation
        m_timer += delta * 10f;
        // Magnitude
        m_magnitude -= delta;
        // Magnitude drops by one per second, so a shake of 2 fades in about two seconds and then
        // stays at zero.
        if (m_magnitude < 0f)
        {
            m_magnitude = 0f;
        }
    }

    public void DoShake()
    {
        // Starts a jitter that fades over two seconds; the hint sound plays only when the box has
        // a position.
        m_magnitude = 2f;
        if (m_tutorial.m_position != BoxPosition.None) {
            ManagerSounds.Play("Hint show");
        }
        
    }

}
