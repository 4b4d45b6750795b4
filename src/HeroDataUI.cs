/*
 * Pairs a hero's data with a flag marking whether that hero is unlocked.
 */
using UnityEngine;

public class HeroDataUI
{
    public HeroData HeroData;
    public bool IsUnlocked;
}
