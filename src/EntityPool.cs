/*
 * Keeps two pools of inactive sprite GameObjects under the scene object named "EntityPool": one
 * plain, and one that also carries a Light2D copied from LightContainer.StaticBasePointLight. The
 * constructor fills each pool with 250 objects. LeaseObject hands one out active, and ReturnObject
 * resets it and puts it back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;

//Pool for entity game objects — avoids unnecessary instantiating and destroying

internal sealed class EntityPool
{
    private const int GenerateAmount = 250;

    private readonly List<GameObject> heldObjects = new List<GameObject>(GenerateAmount);
    private readonly List<GameObject> lightObjects = new List<GameObject>(GenerateAmount);
    /// <summary>
    /// Looked up by name when the pool is constructed, so that scene object must already exist.
    /// </summary>
    private readonly GameObject parent = GameObject.Find("EntityPool");

    internal EntityPool()
    {
        for (int i = 0; i < GenerateAmount; i++)
        {
            AddObjectToHeldPool();
            AddObjectToLightPool();
        }
    }

    private void AddObjectToHeldPool()
    {
        GameObject obj = new GameObject("heldEntity");
        obj.transform.SetParent(parent.transform);
        obj.AddComponent<SpriteRenderer>();
        obj.SetActive(false);

        heldObjects.Add(obj);
    }

    private void AddObjectToLightPool()
    {
        GameObject obj = new GameObject("heldEntity");
        obj.transform.SetParent(parent.transform);
        obj.AddComponent<SpriteRenderer>();
        GameObjectUtils.AddComponent<Light2D>(obj, LightContainer.StaticBasePointLight);
        obj.SetActive(false);

        lightObjects.Add(obj);
    }

    internal GameObject LeaseObject(bool hasLight = false)
    {
        GameObject obj;

        if (!hasLight)
        {
            // An empty pool grows by one object on demand, so a lease never runs short.
            if (heldObjects.Count == 0)
                AddObjectToHeldPool();

            obj = heldObjects.First();
            heldObjects.Remove(obj);
        }
        else
        {
            if (lightObjects.Count == 0)
                AddObjectToLightPool();

            obj = lightObjects.First();
            lightObjects.Remove(obj);
        }

        obj.SetActive(true);

        return obj;
    }

    internal void ReturnObject(GameObject obj)
    {
        obj.name = "heldEntity";
        obj.layer = 0;
        obj.transform.SetParent(parent.transform);
        GameObjectUtils.Move(obj, Vector3.zero);
        GameObjectUtils.SetRotation(obj, 0);
        GameObjectUtils.SetScale(obj, Vector3.one);

        Light2D light = obj.GetComponent<Light2D>();
        SpriteRenderer renderer = obj.GetComponent<SpriteRenderer>();

        renderer.color = Color.white;
        renderer.flipX = false;
        renderer.flipY = false;
        renderer.drawMode = SpriteDrawMode.Simple;
        renderer.sortingOrder = 0;

        obj.SetActive(false);

        // The pool an object rejoins depends on whether it carries a Light2D, not on how it was
        // leased. The radius is reset so a change made during the lease does not carry over.
        if (light == null)
        {
            heldObjects.Add(obj);
        }
        else
        {
            light.pointLightOuterRadius = LightContainer.StaticBasePointLight.pointLightOuterRadius;
            lightObjects.Add(obj);
        }
    }
}
