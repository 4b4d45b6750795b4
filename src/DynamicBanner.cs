/*
 * Empty component class; it holds no state and runs no code.
 */
using UnityEngine;

public class DynamicBanner : MonoBehaviour 
{

}
