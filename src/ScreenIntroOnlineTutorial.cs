/*
 * Shows the introduction to online play: a localized title, two descriptions and a copy of the
 * given coat that is only shown, not used. The setup must run first, since the close handler, also
 * wired to the blocker click in Start, needs the stored coat. Closing moves the tutorial to its
 * card-picker step, resets the selected cards and opens the picker; a confirmed pick starts the
 * stage online and ends the tutorial step.
 */
using UnityEngine;

public class ScreenIntroOnlineTutorial : ScreenBase 
{
    [Header("ScreenIntroCupTutorial")]
    [SerializeField]
    private Transform   m_spawnPoint;

    [SerializeField]
    private UILabel     m_title;

    [SerializeField]
    private UILabel     m_description1;
    [SerializeField]
    private UILabel     m_description2;

    private UICoatBase  m_coat;

    void Start()
    {
        m_uiBlockerWidget.onButtonClick += ButtonCloseClick;
    }

    public void SetupIntroOnlineTutorial(UICoatBase coat)
    {
        m_coat = coat;

        m_title.text = Localization.Get("Tutorial_Online_Title");
        m_description1.text = Localization.Get("Tutorial_Online_Desc_001");
        m_description2.text = Localization.Get("Tutorial_Online_Desc_002");

        GameObject coatPrefab = ManagerUIMain.instance.GetCoatPrefab(coat.m_stage.m_type);

        Transform coatObject = NGUITools.AddChild(m_spawnPoint.gameObject, coatPrefab).transform;
        coatObject.name = "coat_00";
        coatObject.localPosition = coatPrefab.transform.localPosition;

        // GetComponent returns null if the prefab has no UICoat component.
        UICoat newCoat = coatObject.GetComponent<UICoat>();
        newCoat.SetupUICoat(Localization.Get(coat.m_stage.m_group.m_id), coat.m_stage, null);

        NGUITools.SetActive(newCoat.m_buttonBaseElement.gameObject, false);
        NGUITools.SetActive(newCoat.m_buttonElement.gameObject, false);
        NGUITools.SetActive(newCoat.m_glyphBase.gameObject, false);
    }

    public override void ButtonCloseClick()
    {
        if(m_coat != null)
        {
            ManagerTutorial.instance.SetTutorialMenuStep(TutorialMenuStep.CardPicker);

            // All three selected card slots are set to "0" before the picker opens.
            PlayerProfile.gameData.info.selCardIds = new string[]{ "0", "0", "0" };

            ManagerUIMain.instance.SetupCardPicker(true, true, false, delegate(bool op)
            {
                // If the pick is declined, the tutorial step stays at CardPicker and m_coat is
                // kept, so closing again reopens the picker.
                if(op)
                {   
                    ManagerUIMain.instance.m_windowCardPicker.ConfirmDeckPlayStage(m_coat, GameMode.OnlineMultiplayer);
                    ManagerTutorial.instance.m_firstMultiplayerMatch = null;
                    m_coat = null;

                    ManagerTutorial.instance.SetTutorialMenuStep(TutorialMenuStep.Null);
                }
            });
        }
        else
        {
            Console.LogError("ERROR: COAT IS NULL!!!");
        }
    }
}
