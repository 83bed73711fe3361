/// <summary>
/// 対戦結果(サーバーに数値で送る、戦績は 0 を勝ち 2 を引き分けとして読む)
/// </summary>
public enum Result
{
	Win = 0,
	Lose = 1,
	Draw = 2,
}
