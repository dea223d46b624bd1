using System;
using UnityEngine;

/// <summary>
/// UDP client of the game server for PvP matchmaking (ManagerPVP's polling) and for the messages of a match
/// (wire format: README, "Game server protocol").
/// </summary>
public class ClientMatchmaking : ClientUdpBase
{
    [Serializable]
    private class PVPAnswer
    {
        public string[] available;
        public string[] unavailable;
        public string requestingPlayer;
        public bool hasRequestCode;
        public int requestCode;
        public int challengeResponse = -1;
    }

    private ManagerNetwork.UdpRequests m_requests;

    private ManagerNetwork.UdpRequests Requests
    {
        get { return m_requests ?? (m_requests = new ManagerNetwork.UdpRequests(this)); }
    }

    void Update()
    {
        Requests.Update(m_client, Time.unscaledDeltaTime);
    }

    /// <summary>
    /// One PvP poll: the player's status and, when set, the friends to check, the challenged opponent with the
    /// request code, and the answer to a challenge. onResult gets (available tokens, unavailable tokens,
    /// challenging or accepting player or null, its request code or null, challenge response or null).
    /// </summary>
    public void PVPRequest(bool playerStatus, string playerToken, string[] tokenList, string opponentToken, int? requestCode, bool? acceptChallenge,
        Action<string> onError, Action<string[], string[], string, int?, bool?> onResult)
    {
        string request = "PVP|" + playerToken + "|" + (playerStatus ? 1 : 0) + "|" + (tokenList != null ? string.Join(",", tokenList) : string.Empty)
            + "|" + (opponentToken ?? string.Empty) + "|" + (requestCode.HasValue ? requestCode.Value.ToString() : string.Empty)
            + "|" + (acceptChallenge.HasValue ? (acceptChallenge.Value ? "1" : "0") : string.Empty);
        // A poll is not resent: the next one follows within seconds.
        Requests.Send(request, 1, (string json) =>
        {
            PVPAnswer a = ManagerNetwork.FromWireJson<PVPAnswer>(json);
            if (a == null) { if (onError != null) onError("E01"); return; }
            if (onResult != null)
                onResult(a.available, a.unavailable, string.IsNullOrEmpty(a.requestingPlayer) ? null : a.requestingPlayer,
                    a.hasRequestCode ? a.requestCode : (int?)null, a.challengeResponse < 0 ? (bool?)null : a.challengeResponse > 0);
        }, (string code) => { if (onError != null) onError(code); });
    }

    /// <summary>Sends a match request (MSTART, MAIM, MACT, ...) and reads its JSON answer as T.</summary>
    public void MatchRequest<T>(string request, int tries, Action<T> onOk, PlayerProfileError onError) where T : class
    {
        Requests.Send(request, tries, (string json) =>
        {
            T answer = ManagerNetwork.FromWireJson<T>(json);
            if (answer == null) { if (onError != null) onError("E01"); }
            else if (onOk != null) onOk(answer);
        }, (string code) => { if (onError != null) onError(code); });
    }
}
