using UnityEngine;

//=========================
// PlayerPossibility
// Class used for evaluating when a computer player should stop bubbling.
// This is determined by checking the likelihood of remaining turn opponents 
// getting better scores than the total score of the current turn.
//=========================
public class PlayerPossibility
{
  //=========================
  // References
  //=========================
  public ControlPlayer m_ctrlPlayer; //Player to evaluate as an opponent
  //-------------------------
  //=========================
  public PlayerScore m_playerScore;
  /// <summary>
  /// Random offset fixed when the snapshot is created. It is carried unchanged through copies.
  /// </summary>
  public int m_chanceError;

  //=========================
  // Constructors
  //=========================
  public PlayerPossibility(ControlPlayer ctrlPlayer)
  {
    m_ctrlPlayer = ctrlPlayer;
    // A copy of the score, so evaluating possible moves on it leaves the live player's score
    // untouched.
    m_playerScore = m_ctrlPlayer.m_score.GetCopy();
    m_chanceError = ComputerAI.m_randControlPlayerComputer.Next(); //Add some variability to our calculations
  }
  
  public PlayerPossibility(PlayerPossibility player)
  {
    m_ctrlPlayer = player.m_ctrlPlayer;
    m_playerScore = player.m_playerScore.GetCopy();
    // Keeps the same error value, so every copy of one snapshot is evaluated with the same
    // variability.
    m_chanceError = player.m_chanceError;
  }
  
  //-------------------------
  //=========================

  //=========================
  // Methods
  //=========================
  public PlayerPossibility GetCopy()
  {
    return new PlayerPossibility(this);
  }
  //-------------------------
  //=========================
}
