using System;

/// <summary>
/// ユーザーの所持通貨とプロフィール(サーバーの dataDto)
/// </summary>
[Serializable]
public class DataDto
{
	public int coin;
	public int diamond;
	public int soul;
	public int spirit;
	public int ticket;

	/// <summary>チュートリアルの進行(1:オープニング済 2:チュートリアル戦済 3:ホーム説明中 4:完了)</summary>
	public int tutorial_progress;

	/// <summary>ユーザー経験値</summary>
	public int exp;

	/// <summary>リーグのランク</summary>
	public int rank;

	/// <summary>武勲</summary>
	public int bukun;

	/// <summary>リーグ昇降格の結果(LeagueManager.Init に渡す)</summary>
	public string league_change;

	public string name;
	public int best_bukun;
	public int best_winning;
	public int battle_total_win_count;
}
