/*
 * Pools Unity particle systems by prefab name in static lists so effects are reused instead of
 * recreated. LoadParticle takes a pooled system or instantiates the prefab under the holder
 * object, the Create methods place and start it and add it to activeSystems, and Tick moves
 * systems that stopped playing back to their pools. Start must run before any effect is created,
 * since it sets the holder and the shared random generator.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal sealed class ParticleHandler : MonoBehaviour
{
    /// <summary>
    /// Parent for every newly made or returned system; set in Start.
    /// </summary>
    static GameObject holder;

    static System.Random particleRandom;
    /// <summary>
    /// Systems started and not yet returned; Tick replaces the whole list.
    /// </summary>
    static List<ParticleSystem> activeSystems = new List<ParticleSystem>();

    static readonly List<ParticleSystem> hitParticleSystems = new List<ParticleSystem>();
    static readonly List<ParticleSystem> projectileDeathParticleSystems = new List<ParticleSystem>();
    static readonly List<ParticleSystem> playerSpawnSystems = new List<ParticleSystem>();
    static readonly List<ParticleSystem> magicSystems = new List<ParticleSystem>();
    static readonly List<ParticleSystem> portalSystems = new List<ParticleSystem>();
    static readonly List<ParticleSystem> reaperSystems = new List<ParticleSystem>();
    /// <summary>
    /// Keys double as prefab names for GamePrefabs.GetObject and must equal the instantiated
    /// object's name minus "(Clone)", since Tick finds the pool that way.
    /// </summary>
    static readonly Dictionary<string, List<ParticleSystem>> stringToSystem = new Dictionary<string, List<ParticleSystem>>
    {
        { "HitParticle", hitParticleSystems },
        { "ProjectileDeathParticle", projectileDeathParticleSystems },
        { "PlayerSpawnParticle", playerSpawnSystems },
        { "MagicParticle", magicSystems },
        { "PortalParticle", portalSystems },
        { "ReaperParticle", reaperSystems }
    };

    void Start()
    {
        holder = gameObject;
        particleRandom = new System.Random();
    }

    static ParticleSystem LoadParticle(string type, bool force = false)
    {
        // With the particleMaster preference absent or 0, effects are off and null is returned
        // unless force is true; every caller treats null as nothing to show.
        if (!force && PlayerPrefs.GetInt("particleMaster", 0) == 0)
            return null;

        ParticleSystem particle;

        if (!stringToSystem.TryGetValue(type, out List<ParticleSystem> systems))
        {
            Debug.LogError($"Couldn't find particle system list with the name {type}");
            return null;
        }

        if (systems.Count > 0)
        {
            // Reuses the first pooled system, reactivating it since Tick deactivated it on return.
            particle = systems.First();
            systems.Remove(particle);
            particle.gameObject.SetActive(true);
        }
        else
        {
            // Instantiate names the copy with a "(Clone)" suffix, which Tick strips to find the
            // pool.
            particle = Instantiate(GamePrefabs.GetObject(type)).GetComponent<ParticleSystem>();
            particle.transform.SetParent(holder.transform);
        }

        return particle;
    }

    internal static void CreateHitParticle(Position pos, SpriteRenderer sr)
    {
        var particle = LoadParticle("HitParticle");

        if (particle == null)
            return;

        particle.gameObject.Move(pos.X, pos.Y, -0.2f);
        particle.gameObject.SetRotation(180, 0, Map.Rotation);

        var part = particle.main;

        // Two colors sampled from the sprite form a two-color gradient, so each particle starts at
        // a random color between them.
        part.startColor = new ParticleSystem.MinMaxGradient(
            Utils.GetRandomColor(sr.sprite, particleRandom),
            Utils.GetRandomColor(sr.sprite, particleRandom));

        particle.Play();
        activeSystems.Add(particle);
    }

    internal static void CreateProjectileDeathParticle(Position pos, SpriteRenderer sr)
    {
        if (sr == null)
            return;

        var particle = LoadParticle("ProjectileDeathParticle");

        if (particle == null)
            return;

        particle.gameObject.Move(pos.X, pos.Y, -0.2f);
        particle.gameObject.SetRotation(180, 0, Map.Rotation);

        var part = particle.main;

        part.startColor = new ParticleSystem.MinMaxGradient(
            Utils.GetRandomColor(sr.sprite, particleRandom),
            Utils.GetRandomColor(sr.sprite, particleRandom));

        particle.Play();
        activeSystems.Add(particle);
    }

    internal static void CreatePlayerSpawnParticle(Position pos)
    {
        var particle = LoadParticle("PlayerSpawnParticle");

        if (particle == null)
            return;

        particle.gameObject.Move(pos.X, pos.Y, -0.2f);

        particle.Play();
        activeSystems.Add(particle);
    }

    internal static ParticleSystem CreateParticle(string name, Position pos, bool force=false)
    {
        var particle = LoadParticle(name, force);

        if (particle == null)
            return null;

        // Unlike the hit and death effects this uses z 0 and keeps the prefab's rotation, and the
        // system is returned so the caller can control it.
        particle.gameObject.Move(pos.X, pos.Y, 0f);

        particle.Play();
        activeSystems.Add(particle);
        return particle;
    }

    internal static ParticleSystem CreateParticle(string name, Transform parent, Position pos, bool force=false)
    {
        var particle = LoadParticle(name, force);

        if (particle == null)
            return null;

        // Parented to the caller's transform at a local position; Tick reparents it to holder once
        // it finishes.
        particle.transform.SetParent(parent);
        particle.gameObject.MoveLocal(pos.X, pos.Y, 0f);

        particle.Play();
        activeSystems.Add(particle);
        return particle;
    }

    internal static void Tick()
    {
        var newActiveSystems = new List<ParticleSystem>();

        activeSystems.ForEach(system =>
        {
            // A system that stopped playing is reset and pooled; one still playing carries over to
            // the new list.
            if (!system.isPlaying)
            {
                system.gameObject.transform.SetParent(holder.transform);
                system.gameObject.SetScale(Vector3.one);
                system.gameObject.SetActive(false);
                if (!stringToSystem.TryGetValue(system.gameObject.name.Replace("(Clone)", string.Empty), out List<ParticleSystem> systems))
                {
                    Debug.LogError($"Couldn't find particle system list with the name {system.gameObject.name.Replace("(Clone)", string.Empty)}");
                    // Returning here drops the system from tracking without pooling it, leaving it
                    // inactive under holder.
                    return;
                }
                systems.Add(system);
            }
            else
                newActiveSystems.Add(system);
        });

        // Building a new list avoids removing from activeSystems while ForEach walks it.
        activeSystems = newActiveSystems;
    }
}
