using System.Collections.Generic;

/// <summary>
/// Success callback of adding or removing a PvP friend, with the player's friends after the change.
/// </summary>
public delegate void AddPVPFriendOk(List<PlayerInfoRankings> newPVPFriends);
