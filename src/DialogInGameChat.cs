/*
 * In-game chat menu whose grid items each send a preset message. A normal item is sent over the
 * network or to a computer opponent and shown in the first player balloon with sounds; Forfeit
 * first asks for confirmation and then leaves the match. Start wires every grid child to
 * ItemClick, and while the menu is open Update closes it when a finished touch lands outside the
 * UI.
 */
using UnityEngine;
using System;

public class DialogInGameChat : ScreenBase
{
    [Header("Chat balloon:")]
    public ChatMenuItem m_prefab;
    public UIGrid m_grid;
    public UIScrollView m_scrollview;
    public Color m_forfeitColor = new Color(.75f, .125f, .0f, 1.0f);

    public BalloonInGameChat[] m_playerBalloon;

    void Start()
    {
        m_panel.transform.localPosition = new Vector3(0.0f, UIAppleFixer.GetDialogChatPosition().y, 0.0f);
        m_widget.transform.localPosition = new Vector3(UIAppleFixer.GetDialogChatPosition().x, 0.0f, 0.0f);

        // Every child of the grid must carry a ChatMenuItem, because the component is used without
        // a null check.
        foreach (Transform t in m_grid.transform)
        {
            ChatMenuItem c = t.GetComponent<ChatMenuItem>();
            c.onButtonClick = ItemClick;
            if (c.m_type == ChatItemType.Forfeit)
            {
                c.m_label.color = m_forfeitColor;
            }
        }
    }

    void Update()
    {
        if (IsVisible())
        {
            foreach(Touch t in Input.touches)
            {
                if(t.phase == TouchPhase.Ended)
                {
                    // The ray is cast from Input.mousePosition rather than from the touch's own
                    // position.
                    Vector3 mousePos = Input.mousePosition;
                    Ray ray = UICamera.currentCamera.ScreenPointToRay (mousePos);
                    RaycastHit [] hits = Physics.RaycastAll (ray, Mathf.Infinity);

                    bool gameplayClick = true;
				    // Hits are checked in order, and gameplayClick takes its value from the last
				    // hit checked. A Background or ButtonSkill hit stops the loop and keeps the
				    // chat open, while no hits at all leaves it true.
				    foreach (RaycastHit hit in hits)
				    {
                        if(hit.collider.name == "ButtonCards")
                        {
                            // After this break gameplayClick is still true, so the chat is closed
                            // again below through ButtonCloseClick, which also plays the close
                            // sound.
                            CloseChat();
                            break;
                        }

					    // ignore if hits UI
                        gameplayClick = hit.collider.name != "Background" && !hit.collider.name.Contains("ButtonSkill");
                        if (!gameplayClick)
						break;
				    }

				    // if not clicked on UI close chat
                    if (gameplayClick)
                    {
                        ButtonCloseClick();
                    }
                }
            }
        }
    }

    void ItemClick(ChatItemType type)
    {
        if(ManagerUIMain.instance.GetCurrUIState() != UIState.InGame)
        {
            return;
        }

        if (type == ChatItemType.Forfeit)
        {
            // The confirmation opens with inverted button colours, and the chat menu hides right
            // away whatever the answer. The state is checked again inside the callback because the
            // UI may have left play before the player answers.
            ManagerUIMain.instance.ShowDialogGeneric(DialogType.Confirmation, string.Empty, Localization.Get("Chat_ForfeitConfirm"), op =>
                {
                    if(ManagerUIMain.instance.GetCurrUIState() == UIState.InGame)
                    {
                        if(op)
                        {
                            if (ManagerGame.instance.m_gameMode == GameMode.OnlineMultiplayer)
                            {
                                ManagerNetwork.instance.SendChatMessage((int)type, false);
                            }
                            ManagerGame.instance.m_playerLeaveMatch = true;
                            ManagerUIMain.instance.ButtonForfeit();
                            // The forfeit balloon uses the key prefix Chat_Msg, e.g.
                            // Chat_MsgForfeit, unlike the Chat_ prefix used for the other items.
                            m_playerBalloon[0].SetupBalloon(Localization.Get("Chat_Msg" + type));
                            ManagerSounds.Play("Chat player", 0f, 1f, -0.5f, 1f, -1);
                            ManagerSounds.Play("chat " + ((ChatMessage)type).ToString().ToLower(), 0.25f, 1f, -0.5f, 1f, -1);
                        }
                    }
                }, true);

            if (IsVisible())
            {
                SetVisible(false, false, false, false);
            }
            ManagerUIMain.instance.m_managerHUD.m_buttonChat.ResetChatButtonSprite();
        }
        else
        {
            // Online games send the message, offline non-tutorial Multiplayer games hand it
            // straight to a ControlPlayerComputer opponent, and tutorial matches send it nowhere.
            // The local balloon and sounds follow in every case.
            if(ManagerGame.instance.m_gameMode == GameMode.OnlineMultiplayer)
            {
                ManagerNetwork.instance.SendChatMessage((int)type, false);
            }
            else if (!ManagerTutorial.instance.IsInTutorialMatch())
            {
                if(ManagerGame.instance.m_gameMode == GameMode.Multiplayer)
                {
                    if(ManagerGame.instance.m_singlePlayer.m_opponentPlayer != null && ManagerGame.instance.m_singlePlayer.m_opponentPlayer is ControlPlayerComputer)
                    {
                        ((ControlPlayerComputer)ManagerGame.instance.m_singlePlayer.m_opponentPlayer).ReceiveChatMessage((int)type);
                    }
                }
            }

            // SetupBalloon ignores this text while the balloon still shows an earlier message,
            // though the send and the sounds still happen.
            m_playerBalloon[0].SetupBalloon(Localization.Get("Chat_" + type));
            ManagerSounds.Play("Chat player", 0f, 1f, -0.5f, 1f, -1);
            ManagerSounds.Play("chat " + ((ChatMessage)type).ToString().ToLower(), 0.25f, 1f, -0.5f, 1f, -1);

            if (IsVisible())
            {
                SetVisible(false, false, false, false);
            }
            ManagerUIMain.instance.m_managerHUD.m_buttonChat.ResetChatButtonSprite();
        }
    }

    public void CloseChat()
    {
        if (IsVisible())
        {
            SetVisible(false, false, false, false);
        }
        ManagerUIMain.instance.m_managerHUD.m_buttonChat.ResetChatButtonSprite();
    }

    public override void ButtonCloseClick()
    {
        ManagerSounds.Play("Button close");
        CloseChat();
    }
}
