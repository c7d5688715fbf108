/// <summary>
/// A tween, as the finished-callbacks of the tween components name it.
/// </summary>
public interface ITweener
{
}
