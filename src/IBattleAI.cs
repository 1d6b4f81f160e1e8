using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The enemy side of a battle or puzzle; BattleManager runs it after each player turn.
/// </summary>
public interface IBattleAI {
	bool SkipFirst { get; }
	bool NotifyEnemyTurn { get; }
	void Init(BattleManager bm, Dictionary<string, BattleCharacter> characters, Dictionary<string, BattleEnemy> enemies, List<BattleTile> objectives);
	IEnumerator StartTurn(bool skipped);
	bool CheckWin();
	bool CheckLose();
}
