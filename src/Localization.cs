using UnityEngine;

/// <summary>
/// The device's language.
/// </summary>
public static class Localization
{
    public static SystemLanguage Laungage
    {
        get { return Application.systemLanguage; }
    }
}
