/// <summary>
/// Kinds of generated line; each name also names its prototype object.
/// </summary>
public enum LineType {
    breaker,
    speed,
    doubleBreak,
    blinkBreakBounce,
    blinkBreakDeath,
    shield,
    arm,
    bounce,
    death,
    blinkDeathBounce,
    colorSwitch
}
