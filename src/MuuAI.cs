/*
 * Drives an opponent that fires up to m_maxArrows arrows per move, counting down in m_arrows.
 * ResetMove refills the count, UpdateMove subtracts one for each arrow code, and IsMoveDone
 * reports completion once arrows run out or a power is used. Before each action, GetBestAction
 * chooses the angle window and power permission according to whether an arrow has already been
 * fired, then defers to the base logic.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Troschuetz.Random;
using Troschuetz.Random.Generators;

public class MuuAI : ComputerAI {

	private int m_arrows;
	public int m_maxArrows = 2;

	// Use this for initialization
	public override void Init() {
		SetDifficultyLevel(1.0f);
		m_lastPowerUsed = PowerType.None;
		m_obligatoryColors = null;
		m_obligatoryItems = null;
		m_forbiddenItems = null;
		m_forbiddenColors = null;
		m_lastAimAngle = 90;
		m_availablePowers = new PowerType[] { };
		m_maxEnergy = new int[] { 25, 25, 25 };
		ResetMove();
	}

	public override float GetRestingAimAngle() {
		if (m_arrows < m_maxArrows) {
			return 80.0f;
		} else {
			return 100.0f;
		}
	}

	public override void GetBestAction(ControlPlayerComputer computer, ControlPlayer enemy, BestActionResultComplete bestActionFound) {
		// Once an arrow has been spent, powers are blocked to force another shot, and the 0–80
		// window is used. With a full quiver, powers are allowed and the window is 100–180.
		if (m_arrows < m_maxArrows) {
			m_maxAngle = 80;
			m_minAngle = 0;
			m_forbiddenPowers = new PowerType[] { PowerType.None };
		} else {
			m_maxAngle = 180;
			m_minAngle = 100;
			m_forbiddenPowers = new PowerType[] { };
		}
		base.GetBestAction(computer, enemy, bestActionFound);
	}

	protected override IEnumerator CoGetBestAction(ControlPlayerComputer computer, ControlPlayer enemy, BestActionResultComplete resultsCallback) {
		// Runs the base coroutine as a nested coroutine without adding behaviour.
		yield return base.CoGetBestAction(computer, enemy, resultsCallback);
	}

	public override void ResetMove() {
		m_arrows = m_maxArrows;
	}

	public override void UpdateMove(string powerCode) {
		if (powerCode == "0") {//arrow
			--m_arrows;
		}
	}

	public override bool IsMoveDone(string powerCode) {
		if (powerCode == "0") {//arrow
			if (m_arrows <= 0) {
				return true;
			} else {
				return false;
			}
		} else {
			return true;
		}
	}
}
