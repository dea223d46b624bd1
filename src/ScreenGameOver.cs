/*
 * Builds the end-of-match screen from an EndOfMatchResults. SetupGameOver first rejects results it
 * should not show. It then clears the previous visual under m_instanceLocation and spawns a
 * portrait, coat or trophy for the stage. Title, description, details text, sound and confetti all
 * follow from a single win/lose flag. Start wires the blocker click to ButtonCloseClick, which
 * turns the confetti off and calls ManagerUIMain.instance.SetupGameOver().
 */
using UnityEngine;

public class ScreenGameOver : ScreenBase
{
    //Start

    // Elements
    [HeaderAttribute("ScreenGameOver:", order = 2)]
    public UILabel m_blockerLabel;
    public UILabel m_title;
    public UILabel m_description;
    public UILabel m_competitionName;
    public UILabel m_details;
    public Transform m_instanceLocation;
    public UISprite m_glow;
    public ParticleSystem m_particles;
    public Transform m_burst;

    private void Start()
    {
        // Clicking the blocker widget closes the screen the same way as the close button.
        m_uiBlockerWidget.onButtonClick += ButtonCloseClick;
    }

    //Public

    public bool SetupGameOver(EndOfMatchResults results)
    {
        // A false return leaves the screen untouched, because every rejection happens before any
        // child is destroyed or any text is set.
        if (results == null)
            return false;

        if (results.m_stage == null)
            return false;

        if (results.m_stage.m_type == StageType.Ranked ||
            results.m_stage.m_type == StageType.PvP)
            return false;

        // For an unfinished stage only two cases get through: a NormalTournament win or a Cup
        // loss. Draws and every other type/result pair return false.
        if (results.m_stageDone == false)
        {
            if (results.m_isDraw == true)
                return false;

            if (results.m_stage.m_type != StageType.NormalTournament &&
                results.m_isWinner == true)
                return false;

            if (results.m_stage.m_type != StageType.Cup &&
                results.m_isWinner == false)
                return false;
        }
        else
        {
            // For a finished stage, a NormalTournament loss is the only case rejected here.
            if (results.m_stage.m_type == StageType.NormalTournament &&
                results.m_isWinner == false)
                return false;
        }

        // Among training stages, only the one with id L005 gets through.
        if (results.m_stage.IsTrainingStage() == true &&
            results.m_stage.m_id != "L005")
            return false;

        // Removes the visual from the previous call so the anchor holds one portrait, coat or
        // trophy. Unity's Destroy takes effect at the end of the frame.
        foreach (Transform child in m_instanceLocation)
            GameObject.Destroy(child.gameObject);

        // Particles are reset to off here and are turned back on only for a Cup win.
        m_particles.Stop();
        NGUITools.SetActive(m_particles.gameObject, false);

        // Starts as the match result. The Qualifiers branch can widen it, and it then drives every
        // text, sound and confetti choice below.
        bool showBurst = results.m_isWinner;

        //setup portrait
        if (results.m_stage.IsTrainingStage() == true ||
            results.m_stage.IsBossStage() == true)
        {
            // Instantiate portrait
            GameObject portraitPrefab = ManagerUIMain.instance.m_portraitRoundPrefab.gameObject;
            Transform child = NGUITools.AddChild(m_instanceLocation.gameObject, portraitPrefab).transform;
            UIPortrait portrait = child.GetComponent<UIPortrait>();

            // Training stages show the OURDEJA portrait, while boss stages show their own boss
            // type.
            portrait.SetupPortrait(results.m_stage.IsTrainingStage() == true ?
                ComputerEnemyType.OURDEJA :
                results.m_stage.GetStageBossType());
        }
        else
            switch (results.m_stage.m_type)
            {
                case StageType.Qualifiers:
                    {
                        // Coat
                        Transform child = NGUITools.AddChild(m_instanceLocation.gameObject, ManagerUIMain.instance.m_coatQualifyPrefab.gameObject).transform;
                        UICoat coat = child.GetComponent<UICoat>();
                        coat.SetupUICoat(Localization.Get(results.m_stage.m_group.m_id), results.m_stage, null);
                        NGUITools.SetActive(coat.m_buttonBaseElement.gameObject, false);
                        NGUITools.SetActive(coat.m_buttonElement.gameObject, false);
                        NGUITools.SetActive(coat.m_glyphBase.gameObject, false);

                        // A finished Qualifiers stage counts as a success even if this match was
                        // lost: m_isWinner false with m_stageDone true gives showBurst true.
                        showBurst = results.m_isWinner || (results.m_isWinner == false && results.m_stageDone == true);
                    }
                    break;
                case StageType.Cup:
                    {
                        if (results.m_isWinner == true)
                        {
                            // Depth int.MaxValue places the trophy above the other widgets under
                            // the anchor.
                            UITexture trophyTexture = NGUITools.AddWidget<UITexture>(m_instanceLocation.gameObject, int.MaxValue);
                            trophyTexture.name = "Texture_trophy";
                            // The trophy image is chosen by the boss type's enum name appended to
                            // Trophies/Trophy_. If the asset is not a Texture, the as-cast yields
                            // null.
                            trophyTexture.mainTexture = Resources.Load("Trophies/Trophy_" + results.m_stage.GetStageBossType().ToString(), typeof(Texture)) as Texture;
                            trophyTexture.width = 512;
                            trophyTexture.height = 512;

                            // Particles
                            NGUITools.SetActive(m_particles.gameObject, true);
                            m_particles.Play();
                        }
                        else
                        {
                            // Coat
                            Transform child = NGUITools.AddChild(m_instanceLocation.gameObject, ManagerUIMain.instance.m_coatChampionshipPrefab.gameObject).transform;
                            UICoat coat = child.GetComponent<UICoat>();
                            coat.SetupUICoat(Localization.Get(results.m_stage.m_group.m_id), results.m_stage, null);
                            NGUITools.SetActive(coat.m_buttonBaseElement.gameObject, false);
                            NGUITools.SetActive(coat.m_buttonElement.gameObject, false);
                            NGUITools.SetActive(coat.m_glyphBase.gameObject, false);
                        }
                    } break;

            }

        NGUITools.SetActive(m_burst.gameObject, showBurst);

        // Texts
        m_title.text = showBurst == true ? Localization.Get("GameOver_Congratulations") : Localization.Get("GameOver_OhNo");
        // The stage group's localized name is inserted into the won or lost format string.
        m_description.text = showBurst == true ? string.Format(Localization.Get("GameOver_YouWon"), Localization.Get(results.m_stage.m_group.m_id)) : string.Format(Localization.Get("GameOver_YouLost"), Localization.Get(results.m_stage.m_group.m_id));

        // Qualifiers stages get an extra localized suffix after the description.
        if (results.m_stage.m_type == StageType.Qualifiers)
            m_description.text += " " + Localization.Get("General_Qualifiers");

        m_details.text = showBurst == true ? Localization.Get("GameOver_YouWonMessage") : Localization.Get("GameOver_YouLostMessage");

        // Play sound
        string sound = showBurst == true ? "Cup win" : "Cup lose";
        ManagerSounds.Play(sound);

        // Confetti stays on until ButtonCloseClick turns it off.
        if (showBurst == true)
            ManagerUIMain.instance.ToggleConfetiParticle(true);

        return true;
    }
    public override void ButtonCloseClick()
    {
        ManagerUIMain.instance.ToggleConfetiParticle(false);
        ManagerUIMain.instance.SetupGameOver();
    }
}
