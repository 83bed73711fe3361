/// <summary>
/// 入手物の種類(ショップ・プレゼント・履歴の item_type)
/// </summary>
public enum Category
{
	Unit = 0,
	Item = 1,
}

/// <summary>
/// 通貨(値はアイテムIDと同じ)
/// </summary>
public enum Currency
{
	None = 0,
	Coin = 1,
	Diamond = 2,
	Soul = 3,
	Spirit = 4,
	Ticket = 5,
}
