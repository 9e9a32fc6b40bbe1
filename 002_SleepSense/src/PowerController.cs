using System;
using System.Runtime.InteropServices;

/// <summary>
/// Tells the phone's power manager whether the program needs unattended mode (the phone keeps
/// running with the screen off, e.g. for a scheduled wake-up).
/// </summary>
public static class PowerController
{
    private const uint PPN_UNATTENDEDMODE = 3;
    [DllImport("coredll.dll")]
    private static extern bool PowerPolicyNotify(uint message, uint data);

    /// <summary>
    /// Enters (true) or leaves (false) unattended mode; a level of 0 means "no change" and leaves
    /// the power setting as it is.
    /// </summary>
    public static void SetPowerMode(bool unattended, int level)
    {
        if (level == 0)
        {
            return;
        }
        PowerController.PowerPolicyNotify(PPN_UNATTENDEDMODE, unattended ? 1u : 0u);
    }
}
