using System.Collections.Generic;

/// <summary>
/// Success callback of the opponents-info request, with one entry per requested token.
/// </summary>
public delegate void GetOpponentsInfoOk(List<PlayerInfoRankings> opponents);
