/// <summary>
/// Entry of the in-game chat menu; each value equals the ChatMessage it sends.
/// </summary>
public enum ChatItemType
{
    Null = ChatMessage.Null,
    Hello = ChatMessage.Hello,
    GoodLuck = ChatMessage.GoodLuck,
    GoodGame = ChatMessage.GoodGame,
    WellPlayed = ChatMessage.WellPlayed,
    Thanks = ChatMessage.Thanks,
    Sorry = ChatMessage.Sorry,
    Oops = ChatMessage.Oops,
    Wow = ChatMessage.Wow,
    MyTurn = ChatMessage.MyTurn,
    WatchThis = ChatMessage.WatchThis,
    Forfeit = ChatMessage.Forfeit,
    Emote = ChatMessage.Emote,
}
