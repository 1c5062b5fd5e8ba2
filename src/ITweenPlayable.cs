/// <summary>
/// A tween that plays from its start to its end and back.
/// </summary>
public interface ITweenPlayable
{
    void PlayForward();
    void PlayReverse();
}
