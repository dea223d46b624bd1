/// <summary>
/// A chat message sent in a match, as an int over the network. ChatItemType has the same values, so a
/// menu item cast to ChatMessage names its message (and its sound "chat &lt;name&gt;").
/// </summary>
public enum ChatMessage
{
    Null,
    Hello,
    GoodLuck,
    GoodGame,
    WellPlayed,
    Thanks,
    Sorry,
    Oops,
    Wow,
    MyTurn,
    WatchThis,
    Forfeit,
    Emote,
}
