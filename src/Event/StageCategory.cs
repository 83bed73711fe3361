/// <summary>
/// ステージの分類(StageDto.category と同じ値)
/// </summary>
public enum StageCategory
{
    Normal = 0,
    Item = 1,
    Unit = 2,
}
