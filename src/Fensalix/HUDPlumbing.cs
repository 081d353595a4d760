/// <summary>
/// HUD reports to its receiver (HUDController) when it has shown and when it is dismissed.
/// </summary>
public interface IHUDEventReceiver
{
    void onHUDShow(HUD hud);
    void onHUDDismiss(HUD hud);
}

/// <summary>
/// button is a HUD.HUDButtonType value, or whatever code the HUD defines (1 = yes).
/// </summary>
public delegate void OnHUDButtonDidClick(HUD hud, int button);
