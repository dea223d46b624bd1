/*
 * Shows the first-purchase offer with the price of the last token offer and a live countdown. The
 * window closes itself by popping the UI state stack once no offer is loaded or the offer has no
 * time left. SetupOffer must run before the window updates, since Update closes the window while
 * no offer is loaded.
 */
using UnityEngine;
using System;

public class WindowFirstPurchaseOffer : ScreenBase
{
    [Header("First Purchase Offer", order=2)]
    public UILabel m_title;
    public UILabel m_message;
    public UILabel m_description;
    public UILabel m_timeLeft;

    private GameOffer m_offer;
    /// <summary>
    /// -999 can never be a real remaining time, so the first UpdateTimeLeft after setup always
    /// writes the label.
    /// </summary>
    private int m_lastRemainingSeconds = -999;
	
	// Use this for initialization
	public void SetupOffer ()
    {
        m_offer = PlayerProfile.gameData.FindOffer("FIRSTBUY", 0);
        m_lastRemainingSeconds = -999;

        // The price text is empty when no token offers exist or the price lookup returns null.
        string price_string = (PlayerProfile.gameData.prices.tokenOffers.Length > 0 ? ManagerIAP.instance.GetProductPriceByName(PlayerProfile.gameData.prices.tokenOffers[PlayerProfile.gameData.prices.tokenOffers.Length - 1].id) : string.Empty);
        m_message.text = string.Format(Localization.Get("FirstPurchaseOffer_Message"), ((price_string != null) ? price_string : string.Empty));
        UpdateTimeLeft();

        base.OnEnable();
	}

    /// <summary>
    /// Returns false when there is no offer or it has no seconds left; otherwise it rewrites the
    /// label only when the seconds have changed. For example, 3725 seconds gives 1 hour, 62 - 60 =
    /// 2 minutes and 3725 - 120 - 3600 = 5 seconds, using the hours format.
    /// </summary>
    private bool UpdateTimeLeft()
    {
        if (m_offer != null)
        {
            int seconds = m_offer.GetRemainingSeconds();
            if (seconds > 0)
            {
                if (seconds != m_lastRemainingSeconds)
                {
                    string remain = string.Empty;

                    m_lastRemainingSeconds = seconds;
                    int hours = seconds / 3600;
                    int minutes = (seconds / 60) - (hours * 60);
                    int secs = seconds - (minutes * 60) - (hours * 3600);

                    if (hours > 0)
                    {
                        // Newlines in the timer formats become spaces so the countdown stays on
                        // one line.
                        remain = string.Format(Localization.Get("Timer_Hours").Replace("\n", " "), hours, minutes, secs);
                    }
                    else if (minutes > 0)
                    {
                        remain = string.Format(Localization.Get("Timer_Minutes").Replace("\n", " "), minutes, secs);
                    }
                    else
                    {
                        remain = string.Format(Localization.Get("Timer_Seconds").Replace("\n", " "), secs);
                    }

                    m_timeLeft.text = string.Format(Localization.Get("FirstPurchaseOffer_Timer"), remain);
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }

        return true;
    }

    void Update()
    {
        if (!UpdateTimeLeft())
        {
            ButtonOk();
        }
    }
	
	public void ButtonOk()
	{
		ManagerUIMain.instance.PopUIStateStack();
	}
}
