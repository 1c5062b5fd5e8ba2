/// <summary>
/// Game ids that set how many seats a new table offers. Ba Cay, Mau Binh and Poker are this
/// client's games; the other three are games it does not have.
/// </summary>
public enum EnumEventGame
{
    BaCay = 8002,
    Binh = 8004,
    Poker = 8008,
    TienLenDien = 8009,
    XapXeNam = 8014,
    XapXeAndroid = 8015
}
