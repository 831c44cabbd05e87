/// <summary>
/// Selectable ships, saved by name; ship1 is the default the tests expect.
/// </summary>
public enum ShipId
{
    ship1,
    ship2
}
