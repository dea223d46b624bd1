/*
 * Modal yes/no or message dialog. SetupDialogGeneric fills the texts, stores a one-shot callback
 * and, for confirmations, colours the buttons; each button or the back key reports its answer once
 * and then hides the dialog. While it is shown during play it keeps the UI block on, and it
 * releases the block when disabled.
 */
using UnityEngine;

public class DialogGeneric : ScreenBase
{
    public delegate void OnButtonClicked(bool yes);

    [Header("DialogGeneric:", order = 2)]
    public UILabel m_title;
    public UILabel m_description;
    public UIButton m_buttonYes;
    public UILabel m_buttonYesText;
    public UISprite m_buttonYesGlyph;
    public UIButton m_buttonNo;
    public UILabel m_buttonNoText;
    public UISprite m_buttonNoGlyph;

    OnButtonClicked m_onButtonClicked;

    public void SetupDialogGeneric(DialogType type, string title, string desc, OnButtonClicked callbackOnButtonClicked, bool invertColorButtons = false)
    {
        // The title object is switched off on every setup, although its text is still updated.
        NGUITools.SetActive(m_title.gameObject, false);

        m_title.text = title;
        m_description.text = desc;
        m_onButtonClicked = callbackOnButtonClicked;
        if (type == DialogType.Confirmation)
        {
            ButtonSetup buttonLeft = m_buttonYes.GetComponent<ButtonSetup>();
            ButtonSetup buttonRight = m_buttonNo.GetComponent<ButtonSetup>();

            // By default Yes is blue and No is red; invertColorButtons swaps them, as the forfeit
            // confirmation in the chat menu does.
            buttonLeft.SetColor(invertColorButtons ? buttonLeft.m_red : buttonLeft.m_blue);
            buttonRight.SetColor(invertColorButtons ? buttonRight.m_blue : buttonRight.m_red);
        }
    }

    void Update()
    {
        // Re-asserts the block every frame whenever the arrow is not already blocked, so the block
        // set through SetUIBlock stays on while the dialog is open.
        if(ManagerUIMain.instance.GetCurrUIState() == UIState.InGame && ManagerGame.instance.m_singlePlayer.m_arrowStatus != ArrowStatus.Blocked)
        {
            ManagerGame.instance.SetUIBlock(true);
        }
    }

    void LateUpdate()
    {
        //On Android or in the Windows editor, hitting "esc" will behave as the back button
        if (Application.platform == RuntimePlatform.Android 
            || Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                ButtonClickNo();
                return;
            }
        }
    }


    protected override void OnEnable()
    {
        m_modalDialogActiveCounter++;
    }

    void OnDisable()
    {
        // Lifts the block set by Update, but only when the dialog closes during play.
        if (ManagerUIMain.instance.GetCurrUIState() == UIState.InGame)
        {
            ManagerGame.instance.SetUIBlock(false);
        }
        m_modalDialogActiveCounter--;
    }

    public void ButtonClickYes()
    {
        ManagerSounds.Play("Button click");
        if (m_onButtonClicked != null)
        {
            m_onButtonClicked(true);
        }
        // Cleared after use so any later click or back key does not invoke it again.
        m_onButtonClicked = null;
        ButtonCloseClick();
    }

    public void ButtonClickNo()
    {
        ManagerSounds.Play("Button close");
        if (m_onButtonClicked != null)
        {
            m_onButtonClicked(false);
        }
        m_onButtonClicked = null;
        ButtonCloseClick();
    }

    public override void ButtonCloseClick()
    {
        SetVisible(false, false, false, false);
    }
}
