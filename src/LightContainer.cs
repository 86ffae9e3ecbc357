/*
 * Publishes the inspector-assigned point light through a static property once Start runs.
 */
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;

internal sealed class LightContainer : MonoBehaviour
{
    internal static Light2D StaticBasePointLight { get; private set; }
    public Light2D BasePointLight;

    private void Start()
    {
        StaticBasePointLight = BasePointLight;
    }
}
