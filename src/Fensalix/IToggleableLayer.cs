/// <summary>
/// A menu layer that can be opened and collapsed in place.
/// </summary>
public interface IToggleableLayer
{
    void show();
    void hide();
}
