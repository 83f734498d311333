// The language lookup that GameManager reads (Localization.Laungage) and the namespace Obtanix.Localization that Initialize imports.
using UnityEngine;

namespace Obtanix.Localization
{
    /// <summary>
    /// The device's language.
    /// </summary>
    public static class DeviceLanguage
    {
        public static SystemLanguage Current
        {
            get { return Application.systemLanguage; }
        }
    }
}

/// <summary>
/// Global, so that GameManager finds it with only <c>using Obtanix;</c>.
/// </summary>
public static class Localization
{
    public static SystemLanguage Laungage
    {
        get { return Obtanix.Localization.DeviceLanguage.Current; }
    }
}
