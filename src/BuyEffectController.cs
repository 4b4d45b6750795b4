/*
 * Empty MonoBehaviour component; attaching it adds no data or behaviour.
 */
using UnityEngine;

public class BuyEffectController : MonoBehaviour 
{
}
