/// <summary>
/// Google Play sign-in outcome, saved and parsed back by its name.
/// </summary>
public enum GooglePlayLoginStatus
{
    NeverTried,
    Succeeded,
    Failed
}
