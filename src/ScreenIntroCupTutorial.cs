/*
 * Shows a tutorial panel for a stage's coat, titled by the stage's group id and described by its
 * type, with a copy of the coat that is only shown, not used. The setup stores the coat the close
 * handler needs; closing, by button or by the blocker click wired in Start, opens the card picker,
 * and a confirmed pick plays the stage in online multiplayer.
 */
using UnityEngine;

public class ScreenIntroCupTutorial : ScreenBase 
{
    [Header("ScreenIntroCupTutorial")]
    [SerializeField]
    private Transform   m_spawnPoint;

    [SerializeField]
    private UILabel     m_title;

    [SerializeField]
    private UILabel     m_description;

    private UICoatBase  m_coat;

    void Start()
    {
        m_uiBlockerWidget.onButtonClick += ButtonCloseClick;
    }

    public void SetupIntroCupTutorial(UICoatBase coat)
    {
        m_coat = coat;

        m_title.text = Localization.Get(coat.m_stage.m_group.m_id);
        m_description.text = Localization.Get("Tutorial_" + coat.m_stage.m_type.ToString());

        GameObject coatPrefab = ManagerUIMain.instance.GetCoatPrefab(coat.m_stage.m_type);

        Transform coatObject = NGUITools.AddChild(m_spawnPoint.gameObject, coatPrefab).transform;
        coatObject.name = "coat_00";
        coatObject.localPosition = coatPrefab.transform.localPosition;
        
        UICoatBase newCoat = coatObject.GetComponent<UICoatBase>();
        newCoat.SetupUICoat(Localization.Get(coat.m_stage.m_group.m_id), coat.m_stage, null);

        // The copy's buttons and glyph are hidden; each setup call adds another child under the
        // spawn point.
        NGUITools.SetActive(newCoat.m_buttonBaseElement.gameObject, false);
        NGUITools.SetActive(newCoat.m_buttonElement.gameObject, false);
        NGUITools.SetActive(newCoat.m_glyphBase.gameObject, false);
    }

    public override void ButtonCloseClick()
    {
        // m_coat is cleared only after a confirmed pick, so a declined picker leaves it set and a
        // later close reopens the picker.
        if(m_coat != null)
        {
            ManagerUIMain.instance.SetupCardPicker(true, true, false, delegate(bool op)
            {
                if(op)
                {   
                    ManagerUIMain.instance.m_windowCardPicker.ConfirmDeckPlayStage(m_coat, GameMode.OnlineMultiplayer);
                    m_coat = null;
                }
            });
        }
        else
        {
            Console.LogError("ERROR: COAT IS NULL!!!");
        }
    }
}
