/*
 * MonoBehaviour with an empty body; it stores nothing and handles no events.
 */
using UnityEngine;

public class OptionsController : MonoBehaviour 
{
}
