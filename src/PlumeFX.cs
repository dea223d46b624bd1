/*
 * Sets up a floating label: it takes colour and text from the arguments, maps the position from
 * the main camera into the UI camera's space, and destroys the object after a fixed time.
 */
using UnityEngine;

public class PlumeFX : MonoBehaviour
{
    public UILabel m_uiLabel;

    public void InitPlumeFX(Vector3 worldPos, GameColor color, int points, bool convertPos = true)
    {
        // The colour index is clamped to the last palette entry, so a GameColor past the end of
        // the palette uses the last colour.
        m_uiLabel.color = GameColors.instance.m_gameColors[Mathf.Min(GameColors.instance.m_gameColors.Length - 1, (int)color)];
        m_uiLabel.effectColor = GameColors.instance.m_fontColor[Mathf.Min(GameColors.instance.m_gameColors.Length - 1, (int)color)];
        m_uiLabel.text = points.ToString();

        Vector3 viewPos = Camera.main.WorldToViewportPoint(worldPos);
        // Keeps the main camera's viewport x and y but takes depth from where the UI camera sees
        // the world origin, placing the label on the UI plane; with convertPos false, worldPos is
        // used unchanged.
        viewPos.z = UICamera.currentCamera.WorldToViewportPoint(Vector3.zero).z;
        transform.position = convertPos ? UICamera.currentCamera.ViewportToWorldPoint(viewPos) : worldPos;

        Destroy(gameObject, 2.0f);
    }

    public void InitFeedBackPlumeFX(Vector3 worldPos, GameColor color, string text)
    {
        m_uiLabel.color = Color.white;
        m_uiLabel.text = text;

        Vector3 viewPos = Camera.main.WorldToViewportPoint(worldPos);
        viewPos.z = UICamera.currentCamera.WorldToViewportPoint(Vector3.zero).z;
        transform.position = UICamera.currentCamera.ViewportToWorldPoint(viewPos);

        Destroy(gameObject, 3.0f);
    }

    /// <summary>
    /// Only recolours and retexts the label without moving it, and the label lives for 12 seconds.
    /// </summary>
    public void InitStageTitlePlumeFX(Vector3 worldPos, GameColor color, string text)
    {
        m_uiLabel.gradientTop = GameColors.instance.m_gameColors[Mathf.Min(GameColors.instance.m_gameColors.Length - 1, (int)color)];
        m_uiLabel.text = text;

        Vector3 viewPos = Camera.main.WorldToViewportPoint(worldPos);

        Destroy(gameObject, 12.0f);
    }
}
