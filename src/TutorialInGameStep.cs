/// <summary>
/// Tutorial step inside a match.
/// </summary>
public enum TutorialInGameStep
{
    Null,
    Aim,
    Shoot,
    Stars,
    RedBlock,
    PointsEstimate,
    Combo,
    Heal,
    EmptyBarHeal,
    Bomb,
    FirePower,
    IcePower,
    MagicPower,
    UsePower,
    RainbowFeather,
    Turns,
    Timer,
}
