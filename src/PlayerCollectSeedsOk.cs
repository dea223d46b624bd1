/// <summary>
/// Success callback of collecting a garden slot: the seeds collected and their element, and the
/// player's pocket and garden after the collection.
/// </summary>
public delegate void PlayerCollectSeedsOk(int collectedSeedsCount, Elemental collectedSeedsType, Pocket pocket, Garden garden);
