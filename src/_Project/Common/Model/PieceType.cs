/// <summary>
/// 駒の種類(MstUnit.type 1～8、成ると +8: AIManager の移動表と BoardItem.Promote の値)
/// </summary>
public enum PieceType
{
	FU = 1,
	KY = 2,
	KE = 3,
	GI = 4,
	KI = 5,
	KA = 6,
	HI = 7,
	OU = 8,
	TO = 9,
	NY = 10,
	NK = 11,
	NG = 12,
	UM = 14,
	RY = 15,
}
