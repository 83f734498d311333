/*
 * Holds the game options in static fields that the rest of the program reads through getters, and
 * mirrors them in PlayerPrefs. Init loads every option from PlayerPrefs; each Set method writes
 * one key and updates its field, and Set writes all six. The _NoSave methods change only the sound
 * flags in memory so they can be previewed, and LoadSound puts those two back to the stored
 * values.
 */
using UnityEngine;

public class OptionSetting
{
    /// <summary>
    /// These initial values apply until Init runs.
    /// </summary>
    private static bool bgm = true;
    private static bool se = true;
    private static int controlType;
    private static float sensitivity = 0.5f;
    private static bool verticalReverse;
    private static bool horizontalReverse;

    public static int ControlType { get { return controlType; } }
    public static bool BGM { get { return bgm; } }
    public static bool SE { get { return se; } }
    public static float Sensitivity { get { return sensitivity; } }
    public static bool VerticalReverse { get { return verticalReverse; } }
    public static bool HorizontalReverse { get { return horizontalReverse; } }

    public static void Init()
    {
        controlType = PlayerPrefs.GetInt ("ControlType", 0);
        // Sound flags are stored inverted: 0 means on, so a missing key, read as 0, leaves sound
        // on.
        bgm = PlayerPrefs.GetInt("BGM", 0) == 0;
        se = PlayerPrefs.GetInt("SE", 0) == 0;
        sensitivity = PlayerPrefs.GetFloat ("Sensitivity", 0.5f);
        // Reverse flags use 1 for on; a missing key reads as 0, which is off.
        verticalReverse = PlayerPrefs.GetInt("VerticalReverse") == 1;
        horizontalReverse = PlayerPrefs.GetInt ("HorizontalReverse") == 1;
    }

    public static void Set(bool bgm, bool se, int controlType, float sensitivity, bool verticalReverse, bool horizontalReverse)
    {
        SetBGM(bgm);
        SetSE(se);
        SetControlType (controlType);
        SetSensitivity (sensitivity);
        SetVerticalReverse (verticalReverse);
        SetHorizontalReverse (horizontalReverse);
    }

    public static void SetBGM(bool value) {
        PlayerPrefs.SetInt("BGM", value ? 0 : 1);
        bgm = value;
    }

    public static void SetSE(bool value) {
        PlayerPrefs.SetInt("SE", value ? 0 : 1);
        se = value;
    }

    /// <summary>
    /// Changes memory only; the stored value stays until SetBGM or Set runs.
    /// </summary>
    public static void SetBGM_NoSave(bool value) {
        bgm = value;
    }

    public static void SetSE_NoSave(bool value) {
        se = value;
    }

    public static void SetControlType(int value) {
        PlayerPrefs.SetInt ("ControlType", value);
        controlType = value;
    }

    public static void SetSensitivity(float value) {
        PlayerPrefs.SetFloat ("Sensitivity", value);
        sensitivity = value;
    }

    public static void SetVerticalReverse(bool value) {
        PlayerPrefs.SetInt ("VerticalReverse", value ? 1 : 0);
        verticalReverse = value;
    }

    public static void SetHorizontalReverse(bool value) {
        PlayerPrefs.SetInt ("HorizontalReverse", value ? 1 : 0);
        horizontalReverse = value;
    }

    /// <summary>
    /// Discards previewed sound changes by rereading the stored flags.
    /// </summary>
    public static void LoadSound() {
        bgm = PlayerPrefs.GetInt("BGM", 0) == 0;
        se = PlayerPrefs.GetInt("SE", 0) == 0;
    }
}
