/*
 * Colors and fills a stage coat according to the stage's progress. After the base class stores the
 * stage, UpdateCoatVisuals picks one of three palettes, loads a trophy texture for qualifier and
 * cup stages, switches the glyph and play button, and fills the progress meter. Palettes are
 * UICoatColors sets whose fields match the sprites grouped in UICoatElements. SetColors writes a
 * set onto the sprites, and GetColors reads the sprites' current colors back into a set.
 */
using UnityEngine;

public class UICoat : UICoatBase
{
	/// <summary>
	/// Sprites of the coat grouped by section; array fields share one color for all their sprites.
	/// </summary>
	[System.Serializable]
	public class UICoatElements
	{
		[Header("000 Stripe Tip :", order = 1)]
		public UISprite[] m_stripeTipBases;
		public UISprite[] m_stripeTipDetails;
		
		[Header("001 Base :", order = 2)]
		public UISprite m_mainBase;
		public UISprite m_mainTop;
		public UISprite m_mainBorders;
		public UISprite[] m_mainLaurels;

		[Header("002 Button Base :", order = 3)]
		public UISprite m_buttonBaseBase;
		public UISprite m_buttonBaseBorder;

		[Header("003 Glyph :", order = 4)]
		public UISprite m_glyphTop;
		public UISprite m_glyphCarve;
		public UISprite m_glyphGlyph;

		[Header("005 Stripe Front :", order = 5)]
		public UISprite m_stripeOutterBorder;
		public UISprite m_stripeInnerBorder;
		public UISprite m_stripeBottom;
		public UISprite m_stripeMeter;
		public UISprite[] m_stripeGlyphs;
		public UISprite[] m_stripeGlyphBorders;

		[Header("006 Stripe Front Marks :", order = 6)]
		public UISprite[] m_stripeCoverMarks;

		[Header("007 Label :", order = 7)]
		public UILabel m_labelMain;
		
		[Header("008 Button :", order = 8)]
		public UISprite m_buttonBase;
		public UISprite m_buttonTop;
		public UISprite m_buttonGlyph;
	}

	/// <summary>
	/// One palette. Each Color1 and Color2 pair is the top and bottom of a sprite gradient. Cover
	/// marks have no field of their own and take the inner border color.
	/// </summary>
	[System.Serializable]
	public class UICoatColors
	{
		[Header("000 Stripe Tip :", order = 1)]
		public Color m_stripeTipBaseColor;
		public Color m_stripeTipDetailColor;

		[Header("001 Base :", order = 2)]
		public Color m_mainBaseColor;
		public Color m_mainTopColor1;
		public Color m_mainTopColor2;
		public Color m_mainBordersColor1;
		public Color m_mainBordersColor2;
		public Color m_mainLaurelsColor1;
		public Color m_mainLaurelsColor2;

		[Header("002 Button Base :", order = 3)]
		public Color m_buttonBaseBaseColor;
		public Color m_buttonBaseBorderColor1;
		public Color m_buttonBaseBorderColor2;

		[Header("003 Glyph :", order = 4)]
		public Color m_glyphTopColor;
		public Color m_glyphCarveColor;
		public Color m_glyphGlyphColor;

		[Header("005 Stripe Front :", order = 5)]
		public Color m_stripeOutterBorderColor;
		public Color m_stripeInnerBorderColor;
		public Color m_stripeBottomColor;
		public Color m_stripeMeterColor;
		public Color m_stripeGlyphsColor;
		public Color m_stripeGlyphBordersColor;
		
		[Header("007 Label :", order = 7)]
		public Color m_labelMainColor;
		public Color m_labelShadowColor;

		[Header("008 Button :", order = 8)]
		public Color m_buttonBaseColor;
		public Color m_buttonTopColor;
		public Color m_buttonGlyphColor;
	}

	[Header("Elements:", order = 11)]
	public UILabel m_label;
    public UISprite m_measure;
    /// <summary>
    /// For cup stages, only the mark at index target wins minus one is shown.
    /// </summary>
    public Transform[] m_measureMarks;
    public UISprite m_buttonGlyph;
	public Transform m_buttonVisual;
	public Transform[] m_stripeGlyphOptions;
	public UISprite[] m_stripeGlyphSprites;
	public UITexture m_trophyTexture;

	[Header("Color setup:", order = 12)]
	public UICoatElements m_elements;
	/// <summary>
	/// Palettes chosen by UpdateCoatVisuals: gold for completed stages, blue for unlocked ones,
	/// gray otherwise.
	/// </summary>
	public UICoatColors m_colorsGold;
	public UICoatColors m_colorsGray;
	public UICoatColors m_colorsBlue;

	/// <summary>
	/// Captures the sprites' current colors into a palette, mirroring SetColors field for field.
	/// Arrays are read from their first element, so each needs at least one sprite.
	/// </summary>
	private void GetColors (UICoatColors coatColors)
	{
		coatColors.m_stripeTipBaseColor = this.m_elements.m_stripeTipBases[0].color;
		coatColors.m_stripeTipDetailColor = this.m_elements.m_stripeTipDetails[0].color;

		coatColors.m_mainBaseColor = this.m_elements.m_mainBase.color;
		coatColors.m_mainTopColor1 = this.m_elements.m_mainTop.gradientTop;
		coatColors.m_mainTopColor2 = this.m_elements.m_mainTop.gradientBottom;
		coatColors.m_mainBordersColor1 = this.m_elements.m_mainBorders.gradientTop;
		coatColors.m_mainBordersColor2 = this.m_elements.m_mainBorders.gradientBottom;
		coatColors.m_mainLaurelsColor1 = this.m_elements.m_mainLaurels[0].gradientTop;
		coatColors.m_mainLaurelsColor2 = this.m_elements.m_mainLaurels[0].gradientBottom;

		coatColors.m_buttonBaseBaseColor = this.m_elements.m_buttonBaseBase.color;
		coatColors.m_buttonBaseBorderColor1 = this.m_elements.m_buttonBaseBorder.gradientTop;
		coatColors.m_buttonBaseBorderColor2 = this.m_elements.m_buttonBaseBorder.gradientBottom;

		coatColors.m_glyphTopColor = this.m_elements.m_glyphTop.color;
		coatColors.m_glyphCarveColor = this.m_elements.m_glyphCarve.color;
		coatColors.m_glyphGlyphColor = this.m_elements.m_glyphGlyph.color;

		coatColors.m_stripeOutterBorderColor = this.m_elements.m_stripeOutterBorder.color;
		coatColors.m_stripeInnerBorderColor = this.m_elements.m_stripeInnerBorder.color;
		coatColors.m_stripeBottomColor = this.m_elements.m_stripeBottom.color;
		coatColors.m_stripeMeterColor = this.m_elements.m_stripeMeter.color;
		coatColors.m_stripeGlyphsColor = this.m_elements.m_stripeGlyphs[0].color;
		coatColors.m_stripeGlyphBordersColor = this.m_elements.m_stripeGlyphBorders[0].color;

		coatColors.m_labelMainColor = this.m_elements.m_labelMain.color;
		coatColors.m_labelShadowColor = this.m_elements.m_labelMain.effectColor;

		coatColors.m_buttonBaseColor = this.m_elements.m_buttonBase.color;
		coatColors.m_buttonTopColor = this.m_elements.m_buttonTop.color;
		coatColors.m_buttonGlyphColor = this.m_elements.m_buttonGlyph.color;
	}

	/// <summary>
	/// Writes the palette onto the sprites. Arrays and most single sprites are skipped when null,
	/// but the main base, top, borders and laurels are written without a check and so must be
	/// assigned.
	/// </summary>
	public void SetColors (UICoatColors c)
	{
		if (m_elements.m_stripeTipBases != null)
		{
			foreach (UISprite _s in m_elements.m_stripeTipBases)
			{
				_s.color = c.m_stripeTipBaseColor;
			}
		}
		if (m_elements.m_stripeTipDetails != null)
		{
			foreach (UISprite _s in m_elements.m_stripeTipDetails)
			{
				_s.color = c.m_stripeTipDetailColor;
			}
		}

		m_elements.m_mainBase.color = c.m_mainBaseColor;
		m_elements.m_mainTop.gradientTop = c.m_mainTopColor1;
		m_elements.m_mainTop.gradientBottom = c.m_mainTopColor2;
		m_elements.m_mainBorders.gradientTop = c.m_mainBordersColor1;
		m_elements.m_mainBorders.gradientBottom = c.m_mainBordersColor2;
		// Every laurel gets the same gradient.
		foreach (UISprite _l in m_elements.m_mainLaurels)
		{
			_l.gradientTop = c.m_mainLaurelsColor1;
			_l.gradientBottom = c.m_mainLaurelsColor2;
		}

		// Button
		if (m_elements.m_buttonBaseBase != null)
		{
			m_elements.m_buttonBaseBase.color = c.m_buttonBaseBaseColor;
		}
		if (m_elements.m_buttonBaseBorder != null)
		{
			m_elements.m_buttonBaseBorder.gradientTop = c.m_buttonBaseBorderColor1;
		}
		if (m_elements.m_buttonBaseBorder != null)
		{
			m_elements.m_buttonBaseBorder.gradientBottom = c.m_buttonBaseBorderColor2;
		}

		if (m_elements.m_glyphTop != null)
		{
			m_elements.m_glyphTop.color = c.m_glyphTopColor;
		}
		if (m_elements.m_glyphCarve != null)
		{
			m_elements.m_glyphCarve.color = c.m_glyphCarveColor;
		}
		if (m_elements.m_glyphGlyph != null)
		{
			m_elements.m_glyphGlyph.color = c.m_glyphGlyphColor;
		}

		if (m_elements.m_stripeOutterBorder != null)
		{
			m_elements.m_stripeOutterBorder.color = c.m_stripeOutterBorderColor;
		}
		if (m_elements.m_stripeInnerBorder != null)
		{
			m_elements.m_stripeInnerBorder.color = c.m_stripeInnerBorderColor;
		}
		if (m_elements.m_stripeBottom != null)
		{
			m_elements.m_stripeBottom.color = c.m_stripeBottomColor;
		}

		if (m_elements.m_stripeMeter != null)
		{
			m_elements.m_stripeMeter.color = c.m_stripeMeterColor;
		}

		if (m_elements.m_stripeGlyphs != null)
		{
			foreach (UISprite _s in m_elements.m_stripeGlyphs)
			{
				_s.color = c.m_stripeGlyphsColor;
			}
		}

		if (m_elements.m_stripeGlyphBorders != null)
		{
			foreach (UISprite _s in m_elements.m_stripeGlyphBorders)
			{
				_s.color = c.m_stripeGlyphBordersColor;
			}
		}

		if (m_elements.m_stripeCoverMarks != null)
		{
			// Cover marks reuse the inner border color.
			foreach (UISprite _s in m_elements.m_stripeCoverMarks)
			{
				_s.color = c.m_stripeInnerBorderColor;
			}
		}

		if (m_elements.m_labelMain != null)
		{
			m_elements.m_labelMain.effectColor = c.m_labelShadowColor;
		}
		if (m_elements.m_labelMain != null)
		{
			m_elements.m_labelMain.color = c.m_labelMainColor;
		}

		if (m_elements.m_buttonBase != null)
		{
			m_elements.m_buttonBase.color = c.m_buttonBaseColor;
		}

		if (m_elements.m_buttonTop != null)
		{
			m_elements.m_buttonTop.color = c.m_buttonTopColor;
		}

		if (m_elements.m_buttonGlyph != null)
		{
			m_elements.m_buttonGlyph.color = c.m_buttonGlyphColor;
		}
	}

	public override void SetupUICoat (string groupName, UnlockableStage stage, CallbackButtonClick callback = null)
	{
		// The base class stores the stage first, then the visuals are built from that same stage.
		base.SetupUICoat(groupName, stage, callback);
		UpdateCoatVisuals(stage);
	}

	void UpdateCoatVisuals (UnlockableStage stage, bool playFeedback = false)
	{
		// Completion (current wins at or above target) decides before the lock state: 5 of 5 wins
		// is gold even on a locked stage.
		if (stage.m_tgtWins <= stage.m_curWins)
		{
			SetColors(m_colorsGold);
		}
		else
		{
			SetColors(stage.m_unlocked ? m_colorsBlue : m_colorsGray);
		}

		// Trophies visuals
		if (stage.m_type == StageType.Qualifiers || stage.m_type == StageType.Cup)
		{
			// The texture path is built from the stage's boss type; Resources.Load returns null
			// when no texture with that name exists.
			m_trophyTexture.mainTexture = Resources.Load("Trophies/Trophy_" + stage.GetStageBossType(), typeof(Texture)) as Texture;
		}

		float targetWins = (float)stage.m_tgtWins;
		float finishedWins = (float)stage.m_curWins;

		// Compared as ints, which gives the same result as the gold test above.
		bool unlocked = ((int)finishedWins >= (int)targetWins);

		if (m_glyph != null)
		{
			// The checkmark needs both completion and the unlocked flag; every other combination
			// shows the locker.
			m_glyph.spriteName = (unlocked && stage.m_unlocked) ? "Emoticon_Checkmark" : "ChallengeCoat_Glyph_Locker";
		}
		// The play button shows only for unlocked stages that are not yet complete.
		NGUITools.SetActive(m_buttonVisual.gameObject, (stage.m_unlocked && unlocked == false));

		if (stage.m_type == StageType.Qualifiers)
		{
			// Qualifier label reads as wins over target, e.g. "3/5".
			this.m_elements.m_labelMain.text = (int)finishedWins + "/" + (int)targetWins;
		}
		else if (stage.m_type == StageType.Cup)
		{
			m_label.text = string.Empty;

			// At most one measure mark stays active: a target of 3 wins shows index 2, while a
			// target of 0 or one past the array leaves all marks hidden.
			for (int i = 0; i < m_measureMarks.Length; i++)
			{
				NGUITools.SetActive(m_measureMarks[i].gameObject, (i == ((int)targetWins)-1));
			}
		}

		if (m_elements.m_stripeMeter != null)
		{
			// Fill is the win ratio clamped to 0..1: 2 of 5 gives 0.4, 7 of 5 gives 1.
			m_elements.m_stripeMeter.fillAmount = Mathf.Clamp01(finishedWins/targetWins);
		}
	}
}
