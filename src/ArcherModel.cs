/// <summary>
/// Archer model; the name is the prefab path "Archers/&lt;name&gt;".
/// </summary>
public enum ArcherModel
{
    BoAndKikki,
    Enemy01_Paws,
    Enemy02_Mango,
    Enemy03_FireMango,
    Enemy04_SnowMango,
    Enemy05_GhostMango,
    Boss01_Paco,
    Boss02_Muu,
}
