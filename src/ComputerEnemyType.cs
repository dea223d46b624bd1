/// <summary>
/// The opponent a computer player plays as. Player is a Bo and Kikki bot standing in for a human;
/// the names build portrait resource names. OURDEJA is the portrait of the training stages and
/// NoEnemy shows the Bo and Kikki portrait.
/// </summary>
public enum ComputerEnemyType
{
    Player,
    Paws,
    Mango,
    FireMango,
    SnowMango,
    GhostMango,
    Paco,
    Muu,
    Baba,
    PeoPeo,
    DoDo,
    Buna,
    Pikke,
    Nuru,
    OURDEJA,
    NoEnemy,
}
