/// <summary>
/// Called when a star plume reaches its end, with the star's colour.
/// </summary>
public delegate void StarPlumeFXEnd(GameColor color);
