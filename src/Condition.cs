/*
 * Declares whether a battle condition is recommended, required or absent.
 */
using UnityEngine;
public enum Condition { Recommended, Required, None };
