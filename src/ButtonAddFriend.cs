/// <summary>
/// Button callback of the add-friend dialog: the friend id typed and whether to add (true) or cancel.
/// </summary>
public delegate void ButtonAddFriend(string friendId, bool add);
