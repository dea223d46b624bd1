using UnityEngine;

/// <summary>
/// Heart item: coloured by its heart texture and parked instead of collected when it cannot add
/// energy.
/// </summary>
public class ControlItemHealth : ControlItemFloating 
{

    override public void Init(ControlTarget target)
    {
        base.Init(target);

        ApplyColor();
    }

    public override void UpdateItemColor(GameColor newColor)
    {
        m_gem.m_color = newColor;
        ApplyColor();
    }

    private void ApplyColor()
    {
        // change texture to reference the hearth color, instead of the current gem color

        GetComponent<Renderer>().material.mainTexture = GameColors.instance.m_itemFrameTex[Mathf.Min(GameColors.instance.m_itemHearthTex.Length - 1, (int)m_gem.m_color)];
        // The frame is clamped against the heart array's length but read from the frame array, so
        // both arrays must be at least as long for every colour.
        transform.Find("Visual").GetComponent<Renderer>().material.mainTexture = GameColors.instance.m_itemHearthTex[Mathf.Min(GameColors.instance.m_itemHearthTex.Length - 1, (int)m_gem.m_color)];
    }



    override public void PlayCollectSound()
    {
        ManagerSounds.Play("Heart collect", 1, 1, 0, 1);
    }

    override public void DropItem(ControlPlayer owner)
    {
        // Award mode always collects, skipping the energy check.
        if (owner != null && ManagerGame.instance.m_gameMode != GameMode.Award) 
        {

            // check the owner energy for this color. if full park hearth for future placement
            int[] currEnergy = owner.m_score.GetOpponentColorsScore();
            int[] nextEnergy = owner.m_score.GetOpponentColorsScoreNext();
            int[] maxEnergy = owner.m_score.GetMaxEnergy();


            int iColor = (int)m_gem.m_color;

            // Parks when this colour is already full or the next opponent score is zero or less;
            // parking passes a null owner so no plume or effect runs.
            if (currEnergy[iColor] >= maxEnergy[iColor]
                || nextEnergy[iColor] <= 0 /*opponent has no energy*/)
            {
                // park it - will be parked
                base.DropItem(null);


            }
            else
            {
                // collect it - will be collected
                base.DropItem(owner);
            }
        }
        else
        {
            //will be collected
            base.DropItem(owner);
        }
    }
}
