/// <summary>
/// Hold'em hand categories found by HandStrength. The order rises with the hand's strength: the
/// meter casts a rank to its value, and the stronger of two results is the greater one.
/// </summary>
public enum HandRank
{
    UNKNOW_TYPE,
    MAU_THAU,
    DOI,
    THU,
    XAM,
    SANH,
    THUNG,
    CU_LU,
    TU_QUY,
    SANH_DONG_CHAT,
    THUNG_PHA_SANH
}
