/*
 * Reports the game version, building a new System.Version from a fixed string on every read.
 */
using System;

public static class Diagnostics
{
    /// <summary>
    /// Get a version of the current game. This version is hard-coded.
    /// </summary>

    public static System.Version Version
    {
        get { return new System.Version("1.2.0.3"); }
    }
}
