/*
 * Runs a portrait's timed effects and chooses its picture every frame. Public trigger methods set
 * an amount to 1, and the effect methods called from Update lower it toward zero, moving UV rects,
 * anchors, alpha and size along the way. The portrait counts as the local player when its object
 * name contains "left". It then shows the profile picture or a color-based selector texture. The
 * other side shows the opponent's picture or color texture, a boss portrait on training and boss
 * stages, or the texture it started with.
 */
using UnityEngine;
[ExecuteInEditMode]
public class UIIngameHUDPortrait : MonoBehaviour {
	public UITexture m_redTintTexture;
	public UITexture m_texture;
	public GameObject m_active;
	public GameObject m_inactive;
	
	public UIWidget m_teardrop;
	public UIWidget m_veins;
	
	private Texture2D m_originalTex2D;
	private bool m_isLocalPlayer;
	private float m_zoomInAmount;
	
	private float m_shakeTimer;
	private float m_shakeAmount;
	
	private float m_redTintAmount;
	private bool m_redTintPulse;
	/// <summary>
	/// UV crops for the tint: the default shows the centered 75% of the texture, and pulsing moves
	/// toward the zoom-in crop.
	/// </summary>
	private float m_redTintDefaultXY = 0.125f;
	private float m_redTintDefaultHW = 0.75f;
	private float m_redTintZoomInXY = 0.25f;
	private float m_redTintZoomInHW = 0.5f;
	
	private int tearDropOriginalTop;
	private int tearDropOriginalBottom;
	private float m_tearDropAnimAmount;
	
	public bool m_isActive=true;
	/// <summary>
	/// Width and height of the veins, in pixels, at full size.
	/// </summary>
	private const int m_veinsScale=88;
	private float m_veinsAnimAmount;
	private bool m_veinsIsMirrored;

	/// <summary>
	/// Stores the starting texture and the teardrop anchors so they can be restored later.
	/// </summary>
	void Start() {

		m_originalTex2D = (Texture2D) m_texture.mainTexture;
		m_isLocalPlayer = name.ToLower().Contains("left");
		
		tearDropOriginalTop = m_teardrop.topAnchor.absolute;
		tearDropOriginalBottom = m_teardrop.bottomAnchor.absolute;
	}
	
	
	/// <summary>
	/// Besides clearing every effect, this sets the tint's zoom-in crop to the full texture, so
	/// later pulses widen toward the whole image instead of narrowing.
	/// </summary>
	public void ResetPortrait(){
		m_zoomInAmount = 0;
		m_shakeTimer = 0;
		m_shakeAmount = 0;
		
		m_redTintZoomInXY = 0;
		m_redTintZoomInHW = 1;
		m_redTintAmount = 0;
		m_redTintPulse = false;
		m_redTintTexture.alpha = 0;
		m_redTintTexture.uvRect = new Rect(m_redTintDefaultXY,m_redTintDefaultXY,m_redTintDefaultHW,m_redTintDefaultHW);
		
		m_teardrop.alpha = 0;
		m_teardrop.gameObject.SetActive(false);
		
		m_veins.alpha = 0;
		m_veins.gameObject.SetActive(false);
		
		m_tearDropAnimAmount = 0;
		m_veinsAnimAmount = 0;
		
		m_texture.uvRect = new Rect(0, 0, 1, 1);
	}
	
	public void ZoomIn() {
		m_zoomInAmount = 1;
	}
	
	/// <summary>
	/// d lerps the visible size from 0.75 at full zoom to 1, and the offset goes from 0.125 to 0 to
	/// keep the crop centered. Zoom falls at 1.5 per second, taking about 0.67 s; an amount of 0.5
	/// gives size 0.875 at offset 0.0625. Mathf.Lerp clamps its factor, so the last frame with a
	/// negative amount still lands on the full rect.
	/// </summary>
	void UpdateZoomInEffect() {

		if(m_zoomInAmount > 0 || m_redTintPulse){
			float timeDelta = Time.deltaTime;

			if(m_redTintPulse){
				m_zoomInAmount = 1;
			}else{
				m_zoomInAmount -= timeDelta * 1.5f;
			}
			float d = Mathf.Lerp(0.75f,1, 1 - m_zoomInAmount);
			
			// While pulsing, zoom stays at 1 and the crop shakes in bursts: 0.5 s of random
			// offsets of up to 0.05 times the remaining shake, then a 2 s pause.
			if(m_redTintPulse){
			
				if(m_shakeTimer > 0) {
					m_shakeTimer -= timeDelta;
					if(m_shakeTimer < 0) {
						m_shakeAmount = 0.5f;
					}
				}
				
				if(m_shakeAmount > 0) {
					Vector2 offsetTmp = Random.insideUnitCircle * 0.05f * Mathf.Max(m_shakeAmount,0);
					float xInit = 0.125f + offsetTmp.x;
					float yInit = 0.125f + offsetTmp.y;
					
					m_texture.uvRect = new Rect(xInit, yInit, d, d);			
					
					m_shakeAmount -= timeDelta;
					if(m_shakeAmount < 0) {
						m_shakeTimer = 2;
					}
				}
			
			}else{
				float initOffset = Mathf.Lerp(0.125f,0, 1 - m_zoomInAmount);
				m_texture.uvRect = new Rect(initOffset, initOffset, d, d);
			}
		}
	}
	
	public void RedTint() {
		m_redTintAmount = 1;
	}
	
	public void ToggleRedTintPulse(bool option) {
		m_redTintPulse = option;
		if(option) {
			m_shakeAmount = 0.5f;
			m_zoomInAmount = 1;
		}
	}
	
	/// <summary>
	/// When pulsing, a cosine at 7 rad/s is mapped to 0..1, giving alpha up to 0.25 and a crop
	/// between the default and zoom-in rects. Otherwise a RedTint flash fades from 1 at 0.5 per
	/// second, taking about 2 s.
	/// </summary>
	void UpdateRedTintEffect() {
		if(m_redTintPulse) {
			
			float amount = Mathf.Cos(Time.time * 7f) * 0.5f + 0.5f;
			m_redTintTexture.alpha = amount * 0.25f;
			float d = Mathf.Lerp(m_redTintDefaultHW,m_redTintZoomInHW, amount);
			float t = Mathf.Lerp(m_redTintDefaultXY,m_redTintZoomInXY, amount);
			
			m_redTintTexture.uvRect = new Rect(t,t,d,d);
		}else if(m_redTintAmount > 0) {	
			m_redTintAmount -= Time.deltaTime * 0.5f;
			m_redTintTexture.alpha = Mathf.Max(0, m_redTintAmount);
		}
	}
		
	public void ActivateTearDrop() {
		m_teardrop.gameObject.SetActive(true);
		
		m_tearDropAnimAmount = 1;
		
		m_teardrop.alpha = 1;
	}
	
	/// <summary>
	/// Moves both anchors down together by up to 25 pixels over about 1.33 s and fades in the last
	/// quarter (alpha = amount*4, so 1 at 0.25). Once the amount drops below zero, the teardrop is
	/// hidden and the stored anchors are restored.
	/// </summary>
	void UpdateTearDrop() {
		if(m_tearDropAnimAmount > 0) {
			m_tearDropAnimAmount -= Time.deltaTime * 0.75f;
			
			m_teardrop.topAnchor.absolute = Mathf.RoundToInt(tearDropOriginalTop - 25 * (1 - m_tearDropAnimAmount));
			m_teardrop.bottomAnchor.absolute = Mathf.RoundToInt(tearDropOriginalBottom - 25 * (1 - m_tearDropAnimAmount));
			
			if(m_tearDropAnimAmount <= 0.25f) {
				m_teardrop.alpha = m_tearDropAnimAmount * 4;
			}
			
			if(m_tearDropAnimAmount < 0) {
				m_teardrop.gameObject.SetActive(false);
				m_teardrop.topAnchor.absolute = tearDropOriginalTop ;
				m_teardrop.bottomAnchor.absolute = tearDropOriginalBottom;
	
			}
		}
	}
	
	/// <summary>
	/// Mirroring moves the veins to negative x and flips the sprite, which needs m_veins to be a
	/// UISprite for the cast.
	/// </summary>
	public void ActivateVeins(bool isMirror) {
		m_veins.gameObject.SetActive(true);
		
		m_veinsAnimAmount = 1;
		
		m_veins.alpha = 1;
		
		if(isMirror) {
			m_veins.transform.localPosition = new Vector3(-Mathf.Abs(m_veins.transform.localPosition.x), m_veins.transform.localPosition.y);
			((UISprite)m_veins).flip = UIBasicSprite.Flip.Horizontally;
		}
		
		m_veins.width = m_veinsScale;
		m_veins.height = m_veinsScale;
		
		m_veinsIsMirrored = isMirror;
	}
	
	/// <summary>
	/// Fades over 0.5 s and shrinks during the second half: an amount of 0.25 gives 88*0.25*2 = 44
	/// pixels.
	/// </summary>
	void UpdateVeins() {
		if(m_veinsAnimAmount > 0) {
			
			m_veinsAnimAmount -= Time.deltaTime * 2f;
			
			if(m_veinsAnimAmount <= 0.5f) {
				m_veins.width = Mathf.RoundToInt(m_veinsScale * m_veinsAnimAmount * 2);
				m_veins.height = Mathf.RoundToInt(m_veinsScale * m_veinsAnimAmount * 2);
			}
			
			m_veins.alpha = m_veinsAnimAmount;
		
			if(m_veinsAnimAmount < 0) {
				m_veins.gameObject.SetActive(false);
			}
		}
	}

    /// <summary>
    /// The texture is chosen every frame, so a picture appears as soon as GetPictureTex2D returns
    /// one; until then the previous texture stays.
    /// </summary>
    void Update() {

		UpdateRedTintEffect();
		UpdateZoomInEffect();
		UpdateTearDrop();
		UpdateVeins();
		
		NGUITools.SetActive(m_active,m_isActive);
		NGUITools.SetActive(m_inactive,!m_isActive);
		
		if (m_isLocalPlayer) {
			if (PlayerProfile.gameData.info.GetFbUser()!=null){
				Texture2D tex2=PlayerProfile.gameData.info.GetFbUser().GetPictureTex2D();
				if (tex2!=null){
					m_texture.mainTexture=tex2;
				}
			}else{
				// The modulo keeps the profile's color index within the palette.
				m_texture.mainTexture = GameColors.instance.m_playerBoAndKikkiColors[PlayerProfile.gameData.info.gameColor%GameColors.instance.m_playerBoAndKikkiColors.Length].m_selectorTex;
			}
		} else {
			bool isBossLevel=false;
			if (ManagerGame.instance.m_stageSelected!=null){
				isBossLevel=ManagerGame.instance.m_stageSelected.IsBossStage();
			}

			// On boss stages the opponent's picture and color are skipped.
			if (!isBossLevel && ManagerNetwork.instance.m_player.m_playerNetworkStatus!=null){
				if (ManagerNetwork.instance.m_player.m_playerNetworkStatus.GetFbOpponentUser()!=null){					
					Texture2D tex2=ManagerNetwork.instance.m_player.m_playerNetworkStatus.GetFbOpponentUser().GetPictureTex2D();
					if (tex2!=null){
						m_texture.mainTexture=tex2;	
					}
				}else{
					m_texture.mainTexture = GameColors.instance.m_playerBoAndKikkiColors[ManagerNetwork.instance.m_player.m_playerNetworkStatus.m_opponentColor%GameColors.instance.m_playerBoAndKikkiColors.Length].m_selectorTex;
				}
			}else{
				if (ManagerGame.instance.m_stageSelected!=null){
					if (ManagerGame.instance.m_stageSelected.IsTrainingStage() || ManagerGame.instance.m_stageSelected.IsBossStage()){
						m_texture.mainTexture=UIPortrait.GetBossPortrait(ManagerGame.instance.m_stageSelected.GetStageBossType());
						return;
					}
				}
				m_texture.mainTexture = m_originalTex2D;	
			}
		}
    }
}
