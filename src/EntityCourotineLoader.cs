/*
 * Declares an empty MonoBehaviour with no fields or behaviour.
 */
using UnityEngine;

internal class EntityCourotineLoader : MonoBehaviour
{
}
