/// <summary>
/// Mau Binh row categories found by CardHandEvaluator, from weakest to strongest. The values
/// index GameConfig.HandRankNames, and CompareHands ranks rows by them.
/// </summary>
public enum HandRank2
{
    MAU_THAU,
    DOI,
    THU,
    SAM_CO,
    SANH,
    THUNG,
    CU_LU,
    TU_QUY,
    THUNG_PHA_SANH
}
