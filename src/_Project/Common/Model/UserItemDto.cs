using System;

/// <summary>
/// ユーザーの所持アイテム(通貨 1～5 以外)
/// </summary>
[Serializable]
public struct UserItemDto
{
	public int id;
	public int itemId;
	public int num;
}

/// <summary>
/// 増やすアイテム(itemId 1～5 は通貨)
/// </summary>
[Serializable]
public struct AddItemDto
{
	public int itemId;
	public int addNum;

	/// <summary>
	/// default(AddItemDto) skips this constructor and leaves itemId and addNum at 0.
	/// </summary>
	public AddItemDto(int itemId, int addNum)
	{
		this.itemId = itemId;
		this.addNum = addNum;
	}
}
