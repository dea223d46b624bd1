/*
 * Chooses a computer opponent's turn: either a power, picked at random in proportion to each
 * power's evaluated score, or an arrow shot at the best board possibility, followed by a list of
 * aiming angles to sweep through. Init sets per-opponent difficulty, powers and energy, and
 * SetDifficultyLevel derives the miss chances and score thresholds. GetBestAction runs the
 * CoGetBestAction coroutine, and its wrapped callback calls UpdateMove before the caller's
 * callback. Fields such as m_lastAimAngle, m_lastPowerUsed, m_forbiddenPowers and
 * m_obligatoryChain persist between turns and are reset after each shot.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Troschuetz.Random;
using Troschuetz.Random.Generators;
using System.Linq;

public class ComputerAI : MonoBehaviour {

	public const float m_aimIncrement = 0.5f;

	[HideInInspector] public ComputerEnemyType m_enemyType = ComputerEnemyType.Player;
	[HideInInspector] public float m_aimLevel;
	[HideInInspector] public float m_difficultyLevel;
	[HideInInspector] public float m_minThreshold;
	[HideInInspector] public float m_maxThreshold = 1.0f;
	[HideInInspector] public BoardAIFallMode? m_overrideFallMode;
	[HideInInspector] protected PowerType[] m_forbiddenPowers = new PowerType[0];
	[HideInInspector] public PowerType[] m_availablePowers = null;
	[HideInInspector] public int[] m_maxEnergy = null;
	[HideInInspector] public ArcherModel m_archerModel;
	[HideInInspector] public Item[] m_forbiddenItems = null;
	[HideInInspector] public Item[] m_obligatoryItems = null;
	[HideInInspector] public GameColor[] m_forbiddenColors = null;
	[HideInInspector] public GameColor[] m_obligatoryColors = null;
	[HideInInspector] public PowerType m_lastPowerUsed = PowerType.None;
	[HideInInspector] public TargetPlaceAIChain m_obligatoryChain = null;
	protected int m_maxPowerUsage = 0;
	protected float m_lastAimAngle = 0;
	protected float m_maxAngle = 180;
	protected float m_minAngle = 0;
	/// <summary>
	/// Bounds for UnityEngine.Random.Range with ints, whose upper bound is exclusive, so a
	/// human-style opponent sweeps through 2 or 3 angles.
	/// </summary>
	private const int m_minAngleCount = 2;
	private const int m_maxAngleCount = 4;

	/// <summary>
	/// powerCode "0" marks an arrow shot, with the shot angle as actionParams; any other code is a
	/// power, with that power's message as actionParams.
	/// </summary>
	public delegate void BestActionResultComplete(float[] aimingAngles, string powerCode, string actionParams, GameColor desiredCycleColor, TargetPlaceAIChain targetsAcquired, bool missedAiming);

	#region Util

	public static StandardGenerator m_randControlPlayerComputer = new StandardGenerator();

	/// <summary>
	/// Normalises points by the board-size-scaled power score, with a floor of 1 so a small or zero
	/// scale can't inflate the result.
	/// </summary>
	public static float GetScoreQuality(float points) {
		float standardScore = Mathf.Lerp(PlayerProfile.gameData.gameVars.GetPowerScaleBoardSmall(), PlayerProfile.gameData.gameVars.GetPowerScaleBoardBig(), GetBoardSize());
		return points / Mathf.Max(1.0f, standardScore);
	}

	public float GetMinAngle() {
		return m_minAngle;
	}

	public float GetMaxAngle() {
		return m_maxAngle;
	}
	#endregion

	#region Methods


	public virtual float GetRestingAimAngle() {
		return 90.1f;
	}

	/// <summary>
	/// Clears the per-match restrictions, then applies the preset for m_enemyType. A null
	/// m_availablePowers allows every power, while an empty array disables power evaluation in
	/// CoGetBestAction. The boss cases overwrite the thresholds that SetDifficultyLevel had just
	/// lerped.
	/// </summary>
	public virtual void Init() {
		m_forbiddenPowers = new PowerType[0];
		m_lastPowerUsed = PowerType.None;
		m_obligatoryColors = null;
		m_obligatoryItems = null;
		m_forbiddenItems = null;
		m_forbiddenColors = null;
		m_lastAimAngle = 90.1f;
		m_obligatoryChain = null;

		switch (m_enemyType) {
			case ComputerEnemyType.Player: {
				SetDifficultyLevel(1.0f);
				m_availablePowers = null;
				m_maxEnergy = new int[] { };
				break;
			}
			case ComputerEnemyType.Paws: {
				SetDifficultyLevel(0.25f);
				m_availablePowers = new PowerType[] { };
				m_maxEnergy = new int[] { 3, 3, 3 };
				break;
			}
			case ComputerEnemyType.Mango: {
				SetDifficultyLevel(0.25f);
				m_availablePowers = new PowerType[] { };
				m_maxEnergy = new int[] { 5, 5, 5 };
				break;
			}
			case ComputerEnemyType.FireMango: {
				SetDifficultyLevel(0.25f);
				m_availablePowers = new PowerType[] { };
				m_maxEnergy = new int[] { 3, 3, 7 };
				m_minThreshold = 0.0f;
				m_maxThreshold = 1.0f;
				break;
			}
			case ComputerEnemyType.SnowMango: {
				SetDifficultyLevel(0.25f);
				m_availablePowers = new PowerType[] { PowerType.FreezeChain };
				m_maxEnergy = new int[] { 3, 7, 3 };
				m_minThreshold = 0.0f;
				m_maxThreshold = 1.0f;
				break;
			}
			case ComputerEnemyType.GhostMango: {
				SetDifficultyLevel(0.25f);
				m_availablePowers = new PowerType[] { PowerType.Swap };
				m_maxEnergy = new int[] { 7, 3, 3 };
				m_minThreshold = 0.0f;
				m_maxThreshold = 1.0f;
				break;
			}
			case ComputerEnemyType.Paco: {
				SetDifficultyLevel(1.0f);
				m_minThreshold = 0.0f;
				m_maxThreshold = 1.0f;
				m_availablePowers = new PowerType[] { PowerType.BurnColor };
				m_maxEnergy = new int[] { 25, 25, 25 };
				break;
			}
		}
	}

	/// <summary>
	/// aimLevel falls linearly from 1 at difficulty 1 to 0.4 at difficulty 0, so difficulty 0.25
	/// gives 1 - 0.6 * 0.75 = 0.55.
	/// </summary>
	public void SetDifficultyLevel(float difficultyLevel) {
		m_aimLevel = 1.0f - 0.6f * (1.0f - difficultyLevel);
		m_difficultyLevel = difficultyLevel;
		m_minThreshold = Mathf.Lerp(PlayerProfile.gameData.gameVars.GetMinThresholdEasy(), PlayerProfile.gameData.gameVars.GetMinThresholdHard(), difficultyLevel);
		m_maxThreshold = Mathf.Lerp(PlayerProfile.gameData.gameVars.GetMaxThresholdEasy(), PlayerProfile.gameData.gameVars.GetMaxThresholdHard(), difficultyLevel);
	}

	public virtual void GetBestAction(ControlPlayerComputer computer, ControlPlayer enemy, BestActionResultComplete bestActionFound) {
		StartCoroutine(CoGetBestAction(computer, enemy, (float[] aimingAngles, string powerCode, string actionParams, GameColor desiredCycleColor, TargetPlaceAIChain targetsAcquired, bool missedAiming) => {			
			UpdateMove(powerCode);
			bestActionFound(aimingAngles, powerCode, actionParams, desiredCycleColor, targetsAcquired, missedAiming);
		}));
	}

	/// <summary>
	/// Maps the current target count onto 0..1 between the small and big board piece counts. With
	/// small 20 and big 40, 30 targets give 0.5, and 10 targets clamp to 0.
	/// </summary>
	protected static float GetBoardSize() {
		float boardSize = Mathf.Min(1.0f, Mathf.Max(0, ControlTarget.m_allTargets.Count - PlayerProfile.gameData.gameVars.GetBoardNumPiecesSmall()) / (float)(PlayerProfile.gameData.gameVars.GetBoardNumPiecesBig() - PlayerProfile.gameData.gameVars.GetBoardNumPiecesSmall()));
		return boardSize;
	}

	protected virtual IEnumerator CoGetBestAction(ControlPlayerComputer computer, ControlPlayer enemy, BestActionResultComplete resultsCallback) {
		// Fixed delay before the AI starts evaluating.
		yield return new WaitForSeconds(1.8f);

		string powerCode = string.Empty;
		string actionParams = string.Empty;
		float powerScale = Mathf.Lerp(PlayerProfile.gameData.gameVars.GetPowerScaleBoardSmall(), PlayerProfile.gameData.gameVars.GetPowerScaleBoardBig(), GetBoardSize());
		if (m_obligatoryChain != null) {
			Console.Log("Obligatory Chain exists!");
		}
		// Each miss roll scales with (1 - difficulty), so at difficulty 1 the chance is 0 and the
		// AI always considers combos, colours and powers. In tutorial matches powers are always
		// used.
		float randChanceComboMiss = (float)m_randControlPlayerComputer.NextDouble();
		float comboChance = (1.0f - m_difficultyLevel) * PlayerProfile.gameData.gameVars.GetMissComboChance();
		bool considerCombo = randChanceComboMiss > comboChance;
		float randChanceColorMiss = (float)m_randControlPlayerComputer.NextDouble();
		float colorChance = (1.0f - m_difficultyLevel) * PlayerProfile.gameData.gameVars.GetMissColorChance();
		bool considerColor = randChanceColorMiss > colorChance;
		float randChanceIgnorePowers = (float)m_randControlPlayerComputer.NextDouble();
		float ignorePowerChance = (1.0f - m_difficultyLevel) * PlayerProfile.gameData.gameVars.GetIgnorePowersChance();
		bool usePowers = ManagerTutorial.instance.IsInTutorialMatch() ? true : randChanceIgnorePowers > ignorePowerChance;
		if (!considerCombo) {
			Console.LogWarning("AI> OOPS! MISSED COMBO!");
		}
		if (!considerColor) {
			Console.LogWarning("AI> OOPS! MISSED COLOR!");
		}
		if (!usePowers) {
			Console.LogWarning("AI> OOPS! DID NOT CONSIDERED POWERS!");
		}
		GameStateAI gsAI = new GameStateAI(computer, enemy, new BoardPossibility(new PlayerPossibility(computer), new PlayerPossibility(enemy), considerCombo), true, BoardAIFallMode.FullRespawn, true, m_obligatoryChain);
		yield return null;
		float[] aimingAngles;
		GameColor desiredCycleColor;
		TargetPlaceAIChain targetsAcquired;
		// Powers are skipped entirely when the miss roll fails, when m_availablePowers is an empty
		// array, or when PowerType.None is forbidden. Forbidding None is how a subclass forces a
		// shot.
		if (usePowers && (m_availablePowers == null || m_availablePowers.Length > 0) && !m_forbiddenPowers.Contains(PowerType.None)) {
			float totalScore = 0.0f;
			float currMinThreshold = m_minThreshold;
			foreach (ActionPower ap in ManagerGame.instance.m_powers) {
				DateTime startTime = System.DateTime.Now;
				PowerType apType = ap.GetPowerType();
				if ((m_availablePowers != null && m_availablePowers.Length > 0 && !m_availablePowers.Contains(apType)) || m_forbiddenPowers.Contains(apType)) {
					Console.Log("Power Unavailable OR Forbidden! " + apType.ToString());
					ap.m_scoreAI = 0.0f;
				} else {
					// While the board is hidden by the opponent, only the earthquake power is
					// evaluated. Other powers score zero this turn.
					if (gsAI.m_currTable.m_hiddenByPlayer == HiddenByPlayer.Opponent) {
						if (!(ap is PowerEarthquake)) {
							ap.m_scoreAI = 0.0f;
							continue;
						}
					}
					if (ManagerTutorial.instance.IsInTutorialMatch() && computer.CheckPowerLock(ap.GetElement())) {
						ap.m_scoreAI = 0.0f;
						continue;
					}
					// Powers still cooling down for this player score zero.
					if (ap.IsCooldownDone(computer.m_index)) {
						bool result = false;
						if (!ap.gameObject.activeSelf) {
							ap.gameObject.SetActive(true);
						}


						// Waiting on the coroutine guarantees that result is set before it is read
						// below.
						Coroutine powerCoroutine = StartCoroutine(ap.CoProcessAI(gsAI, m_difficultyLevel, powerScale, currMinThreshold, m_maxThreshold, (bool processResult) => {
							result = processResult;
						}));
						yield return powerCoroutine;

						if (result) {
							// Scores outside the current min and max thresholds are discarded so
							// they don't enter the weighted draw.
							if (ap.m_scoreAI > m_maxThreshold || ap.m_scoreAI < currMinThreshold) {
								ap.m_scoreAI = 0.0f;
							}
							totalScore += ap.m_scoreAI;

						} else {
							ap.m_scoreAI = 0.0f;
						}
					} else {
						ap.m_scoreAI = 0.0f;
					}
					// Yields a frame after each evaluated power to spread the work across frames.
					yield return null;

				}
			}

			// Roulette selection: draw in [0, totalScore) and walk the cumulative scores. With
			// scores 0.2, 0.5 and 0.3 and a draw of 0.6, the running sums are 0.2 and then 0.7, so
			// the second power wins.
			if (totalScore > 0.0f) {
				ActionPower bestPower = null;
				float bestScore = (float)m_randControlPlayerComputer.NextDouble(totalScore);
				float currScore = 0.0f;
				foreach (ActionPower ap in ManagerGame.instance.m_powers) {
					if (ap.m_scoreAI <= 0.0f)
						continue;

					currScore += ap.m_scoreAI;
					if (bestScore < currScore) {
						bestPower = ap;
						break;
					}
				}
				if (bestPower != null) {
					// A power with an empty message isn't played, and control falls through to the
					// shot path.
					if (bestPower.GetMessage().Length > 0) {
						aimingAngles = new float[] { 90.0f };
						powerCode = bestPower.GetCode();
						actionParams = bestPower.GetMessage();
						desiredCycleColor = GameColor.Null;
						targetsAcquired = null;
						m_lastPowerUsed = bestPower.GetPowerType();
						m_obligatoryChain = bestPower.GetObligatoryChain();
						// Colour cycling is requested only if the colour-miss roll passed and the
						// power supplied an obligatory chain.
						desiredCycleColor = considerColor && m_obligatoryChain != null ? m_obligatoryChain.m_color : GameColor.Null;
						resultsCallback(aimingAngles, powerCode, actionParams, desiredCycleColor, targetsAcquired, false);
						yield break;
					}
				}
			}
		}

		bool missedAiming = false;
		float shotAngle = 0.0f;
		// Aims at the best shot possibility. The colour cycle is requested only when that shot's
		// chain contains a cycle and colour wasn't missed.
		if (gsAI.m_shootPossibilities.Count > 0) {
			int bestShotIndex = gsAI.GetBestShotIndex();
			BoardPossibility bestPossibility = gsAI.m_shootPossibilities[bestShotIndex];
			shotAngle = TargetPlaceAI.GetShootingAngleSmaller(gsAI.m_shootPossibilities[gsAI.GetBestShotIndex()].m_lastShot);
			desiredCycleColor = considerColor && bestPossibility.m_chainContainsCycle ? bestPossibility.m_lastChain.m_color : GameColor.Null;
			targetsAcquired = bestPossibility.m_lastChain.GetCopy();

			float randChanceMiss = (float)m_randControlPlayerComputer.NextDouble();
			float aimingChance = (1.0f - m_difficultyLevel) * PlayerProfile.gameData.gameVars.GetMissAimingChance();
			float aimingDirection = m_randControlPlayerComputer.NextDouble() < 0.5 ? -1.0f : 1.0f;
			// The miss offset is 25–100% of the configured miss amount, snapped to a valid player
			// angle, and applied to a random side.
			float missAngle = ControlPlayer.SnapPlayerAngle(PlayerProfile.gameData.gameVars.GetMissAngleAmount() * (float)m_randControlPlayerComputer.NextDouble(0.25, 1.0));
			missedAiming = randChanceMiss < aimingChance;

			if (m_enemyType == ComputerEnemyType.Player) {
				int aimingCount = 2;
				// After a power, the sweep is fixed at two angles; otherwise it is randomised.
				if (m_lastPowerUsed == PowerType.None) {
					aimingCount = UnityEngine.Random.Range(m_minAngleCount, m_maxAngleCount);
				}

				// A miss adds one slot: with aimingCount 3 the array is [last aim, best shot, best
				// shot ± miss]. The += also changes shotAngle itself, so the reported actionParams
				// and m_lastAimAngle carry the missed angle.
				if (missedAiming) {
					Console.LogWarning("AI> OOPS! I'VE MISSED THIS SHOT!");
					aimingCount++;
					aimingAngles = new float[aimingCount];
					aimingAngles[0] = m_lastAimAngle;
					aimingAngles[aimingCount - 2] = shotAngle;
					aimingAngles[aimingCount - 1] = shotAngle += missAngle * aimingDirection;

					int bestScore = gsAI.GetBestShotIndex();
					// Intermediate sweep angles come from the possibilities after the best one,
					// wrapping around. With best index 2 of 4 possibilities, i = 1 uses index 3.
					for (int i = 1; i < aimingCount - 2; i++) {
						int shotIndex = (bestShotIndex + i) % gsAI.m_shootPossibilities.Count;
						aimingAngles[i] = TargetPlaceAI.GetShootingAngleSmaller(gsAI.m_shootPossibilities[shotIndex].m_lastShot);
					}
				} else {
					aimingAngles = new float[aimingCount];
					aimingAngles[0] = m_lastAimAngle;
					aimingAngles[aimingCount - 1] = shotAngle;
					int bestScore = gsAI.GetBestShotIndex();
					for (int i = 1; i < aimingCount - 1; i++) {
						int shotIndex = (bestShotIndex + i) % gsAI.m_shootPossibilities.Count;
						aimingAngles[i] = TargetPlaceAI.GetShootingAngleSmaller(gsAI.m_shootPossibilities[shotIndex].m_lastShot);
					}
				}
			} else {
				// Non-player opponents aim straight from their resting angle to the shot.
				aimingAngles = new float[2];
				aimingAngles[0] = GetRestingAimAngle();
				aimingAngles[1] = shotAngle;
			}
		} else {
			// With no shot possibilities, the AI fires at a random snapped angle between 20 and
			// 160 degrees.
			shotAngle = ControlPlayer.SnapPlayerAngle(Mathf.Lerp(20.0f, 160.0f, (float)m_randControlPlayerComputer.NextDouble()));
			desiredCycleColor = GameColor.Null;
			targetsAcquired = null;
			
			if (m_enemyType == ComputerEnemyType.Player) {
				aimingAngles = new float[] { m_lastAimAngle, shotAngle };
			} else {
				aimingAngles = new float[] { 90.0f, shotAngle };
			}
		}
		// After a shot, the power memory, forbidden powers and obligatory chain are cleared, so a
		// restriction set for this turn lasts only until the next arrow.
		powerCode = "0";
		actionParams = shotAngle.ToString();
		m_lastPowerUsed = PowerType.None;
		m_lastAimAngle = shotAngle;
		m_forbiddenPowers = new PowerType[0];
		m_obligatoryChain = null;
		resultsCallback(aimingAngles, powerCode, actionParams, desiredCycleColor, targetsAcquired, missedAiming);
	}

	public virtual void BlockPowers() {
		m_forbiddenPowers = new PowerType[1];
	}

	public virtual void ResetMove() {

	}

	public virtual bool IsMoveDone(string powerCode) {
		return true;
	}

	public virtual void UpdateMove(string powerCode) {

	}

	public virtual bool WaitProcessToAim() {
		return false;
	}

	/// <summary>
	/// Returns the boss's power code followed by two arrow codes, or an empty array for non-boss
	/// types.
	/// </summary>
	public static string[] GetBossPowers(ComputerEnemyType boss) {
		switch (boss) {
			case ComputerEnemyType.FireMango: {
				return new string[] { ManagerGame.instance.GetPower(PowerType.BurnChain).GetCode(), "0", "0" };
			}
			case ComputerEnemyType.SnowMango: {
				return new string[] { ManagerGame.instance.GetPower(PowerType.FreezeChain).GetCode(), "0", "0" };
			}
			case ComputerEnemyType.GhostMango: {
				return new string[] { ManagerGame.instance.GetPower(PowerType.Swap).GetCode(), "0", "0" };
			}
			case ComputerEnemyType.Paco: {
				return new string[] { ManagerGame.instance.GetPower(PowerType.BurnColor).GetCode(), "0", "0" };
			}
		}
		return new string[] { };
	}

	[HideInInspector] private static bool m_powersInitialized = false;
	#endregion
}
