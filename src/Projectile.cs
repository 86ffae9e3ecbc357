/*
 * Simulates one bullet on the client. Its position is recomputed each Tick from time since spawn
 * by GetPosition, which chooses a wavy, parametric, orbit or straight/boomerang path. Tick also
 * ends the projectile on lifetime, walls and hits: enemy shots hit any ServerPlayer, and the local
 * Player's shots hit enemies and send EnemyHit. Removal goes through Map.RemoveProjectile by Id,
 * and Dispose returns the pooled object.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

internal sealed class Projectile : IDisposable
{
    private const float HitRadius = 0.5f;
    /// <summary>
    /// Pairs the owner's id with the per-owner byte id; used for removal and in hit messages.
    /// </summary>
    internal readonly Tuple<long, byte> Id;
    internal readonly Character owner;
    
    private float angle;
    /// <summary>
    /// The setter caches the sine and cosine that GetPosition uses every tick.
    /// </summary>
    internal float Angle
    {
        get => angle;
        private set
        {
            angle = value;
            AngleSin = Math.Sin(value);
            AngleCos = Math.Cos(value);
        }
    }
    internal double AngleSin { get; private set; }
    internal double AngleCos { get; private set; }
    
    private GameObject Child;
    private SpriteRenderer SpriteChild;
    private Position position;

    private readonly JsonItem.CustomProjectile customDesc;
    private readonly ProjectileDescription desc;
    private readonly GameManager manager;
    private readonly Position beginPosition;
    private readonly float beginTime;
    private double orbitDist;
    /// <summary>
    /// Ids already hit by a multi-hit projectile, so the same target is not hit twice.
    /// </summary>
    private readonly List<long> hit = new List<long>();

    private ParticleSystem particleEffect;
    
    internal Projectile(Character owner, byte id, JsonItem.CustomProjectile customDesc, float angle, Position startPos)
    {
        this.owner = owner;
        this.customDesc = customDesc;
        Id = Tuple.Create(owner.Id, id);
        Angle = angle;
        manager = owner.Manager;
        desc = manager.GameData.Projectiles[customDesc.Name];
        beginTime = Time.time;
        beginPosition = position = startPos;

        // A light is used only when the lighting setting is 1 and the description has a light
        // colour.
        bool enableLight = PlayerPrefs.GetInt("lighting", 0) == 1 && !desc.LightColor.IsNullOrWhiteSpace();
        Child = manager.ObjectPool.LeaseObject(enableLight);
        Child.name = "projectile_" + owner.Id + "_" + id;

        SetSprite();
        SetParticle();
        // Scale is the projectile Size times the owner Size, each taken as a percentage.
        GameObjectUtils.SetScale(Child, customDesc.Size / 100 * owner.Size / 100, customDesc.Size / 100 * owner.Size / 100);

        if(enableLight)
           SetLight();
        
        RenderPosition();
    }

    private void SetLight()
    {
        if (!desc.LightColor.IsNullOrWhiteSpace())
        {
            var light = Child.GetComponent<UnityEngine.Experimental.Rendering.Universal.Light2D>();
            light.color = desc.LightColorProcessed;
            light.intensity = desc.LightIntensity/100;
            light.pointLightOuterRadius = 5f;
        }
    }

    private void SetSprite()
    {
        if (desc.Invisible)
        {
            Child.GetComponent<SpriteRenderer>().sprite = null;
            return;
        }

        SpriteChild = Child.GetComponent<SpriteRenderer>();
        SpriteChild.sortingLayerName = "Projectile";
        SpriteChild.material = CameraScript.StaticShadedSpriteMat;
        // Types 2 and 4 pick a random texture once; any other type uses the first texture, or null
        // if there is none.
        switch (desc.TextureType)
        {
            case 2:
            case 4:
                SpriteChild.sprite = desc.Textures[manager.GlobalRandom.Next(0, desc.Textures.Count)];
                break;
            default:
                SpriteChild.sprite = desc.Textures.FirstOrDefault();
                break;
        }

        // Points the sprite along the flight angle in degrees, corrected by the texture's own
        // rotation.
        GameObjectUtils.SetRotation(Child, -desc.TextureRotation + Angle * Mathf.Rad2Deg);
    }

    private void SetParticle()
    {
        if(desc.ParticleEffect.IsNullOrWhiteSpace())
           return;
        
        particleEffect = ParticleHandler.CreateParticle(desc.ParticleEffect + "Particle", position, true);
    }
    
    internal void Tick()
    {
        // LifeTime is compared in milliseconds.
        var elapsedMs = (Time.time - beginTime) * 1000;
        if (elapsedMs > customDesc.LifeTime)
        {
            ParticleHandler.CreateProjectileDeathParticle(position, SpriteChild);
            manager.Map.RemoveProjectile(Id);
            return;
        }

        Child.transform.Rotate(0, 0, desc.RotateSpeed * 10 * Time.deltaTime);
        position = GetPosition(elapsedMs);
        RenderPosition();
        
        // The wall test uses the floored position, so it checks the tile the projectile is in.
        if (!manager.Map.Passable(position.ToIntFloor()))
        {
            ParticleHandler.CreateProjectileDeathParticle(position, SpriteChild);
            manager.Map.RemoveProjectile(Id);
            return;
        }
        
        // Shots from non-players test against players, and shots from the local Player test
        // against enemies. Shots from other ServerPlayers take neither branch.
        if(!(owner is ServerPlayer))
            foreach (Character player in manager.Map.Entities.Values.Where(x => x is ServerPlayer && !hit.Contains(x.Id) && HittingEntity(x)))
            {
                ParticleHandler.CreateProjectileDeathParticle(position, SpriteChild);
                player.OnHit(this);
                if (!customDesc.MultiHit)
                {
                    manager.Map.RemoveProjectile(Id);
                    return;
                }
                hit.Add(player.Id);
            }

        if (owner is Player)
            foreach (Character enemy in manager.Map.Entities.Values.Where(x => x.ObjectDesc.Enemy))
            {
                if(hit.Contains(enemy.Id))
                    continue;
                if (HittingEntity(enemy))
                {
                    CameraScript.CurrentNetwork.SendMessage(new Networking.EnemyHit{TargetId = enemy.Id, BulletId = Id.Item2});
                    ParticleHandler.CreateProjectileDeathParticle(position, SpriteChild);
                    enemy.OnHit(this);
                    AudioHandler.PlaySound("LightHurt");
                    if (!customDesc.MultiHit)
                    {
                        manager.Map.RemoveProjectile(Id);
                        return;
                    }
                    hit.Add(enemy.Id);
                }
            }
    }

    /// <summary>
    /// A square test, not a circle: within 0.5 on both axes.
    /// </summary>
    private bool HittingEntity(SimpleEntity entity)
    {
        return (Math.Abs(entity.RenderedPosition.X - position.X) <= HitRadius && Math.Abs(entity.RenderedPosition.Y - position.Y) <= HitRadius);
    }
    
    private Position GetPosition(double elapsedMs)
    {
        double posX = beginPosition.X;
        double posY = beginPosition.Y;
        // Distance is seconds times Speed/10. With Speed 100 at 500 ms it is 5 units.
        double distance = (elapsedMs / 1000) * (customDesc.Speed / 10);

        // Even ids start at phase 0 and odd ids at π, so consecutive shots wave in mirror image.
        double startPhase = Id.Item2 % 2 == 0 ? 0 : Math.PI;
        
        if (customDesc.Wavy)
        {
            // Wavy: the heading swings by ±π/64 three times a second (6π rad/s) around Angle.
            double theta = Angle + Math.PI / 64
                                 * Math.Sin(startPhase + 6 * Math.PI *
                                     ((elapsedMs / 1000)));
            posX += distance * Math.Cos(theta);
            posY += distance * Math.Sin(theta);
        }
        else if (customDesc.Parametric)
        {
            // Parametric: traces x = sin t, y = sin 2t, a figure eight, once per lifetime. The
            // id's low bits mirror it, Angle rotates it and Magnitude scales it around the start
            // point; it does not advance along Angle.
            double t = ((elapsedMs / customDesc.LifeTime) * 2 * Math.PI);
            double x = Math.Sin(t) * (Id.Item2 % 2 != 0 ? 1 : -1);
            double y = Math.Sin(t * 2) * (Id.Item2 % 4 < 2 ? 1 : -1);

            posX += ((x * AngleCos - y * AngleSin) * customDesc.Magnitude);
            posY += ((x * AngleSin + y * AngleCos) * customDesc.Magnitude);
        }
        else if (customDesc.Orbit > 0)
        {
            // Orbit: orbitDist carries over between calls, so the radius grows by a tenth of the
            // total distance on every Tick, clamped to the range 0.1 to Orbit. The centre is the
            // owner's current rendered position.
            orbitDist = Mathf.Clamp((float)((distance / 10) + orbitDist), 0.1f, customDesc.Orbit);
            double theta = Angle + distance / orbitDist;
            posX = owner.RenderedPosition.X + Math.Cos(theta) * orbitDist;
            posY = owner.RenderedPosition.Y + Math.Sin(theta) * orbitDist;
        }
        else
        {
            if (customDesc.Boomerang)
            {
                // Boomerang: halfway is half the full range. With LifeTime 1000 and Speed 100 the
                // range is 10 and halfway is 5, so a distance of 7 maps back to 3.
                double halfway = customDesc.LifeTime / 1000 * (customDesc.Speed / 10) / 2;
                if (distance > halfway)
                    distance = halfway - (distance - halfway);
            }

            posX += distance * AngleCos;
            posY += distance * AngleSin;
            if (customDesc.Amplitude != 0)
            {
                // Adds a sideways offset perpendicular to Angle that goes through Frequency full
                // cycles over the lifetime.
                double deflection = customDesc.Amplitude *
                                    Math.Sin(startPhase + (elapsedMs / customDesc.LifeTime) *
                                             customDesc.Frequency * 2 * Math.PI);
                posX += deflection * Math.Cos(Angle + Math.PI / 2);
                posY += deflection * Math.Sin(Angle + Math.PI / 2);
            }
        }

        return new Position()
        {
            X = (float) posX,
            Y = (float) posY
        };
    }

    internal void RenderPosition()
    {
        GameObjectUtils.Move(Child, position.X, position.Y, 0);
        if (particleEffect != null)
            GameObjectUtils.Move(particleEffect.gameObject, position.X, position.Y, 0);
    }

    /// <summary>
    /// Stops the particle and returns Child to the pool; the fields are cleared so later use fails
    /// visibly.
    /// </summary>
    public void Dispose()
    {
        if (particleEffect != null)
        {
            particleEffect.Stop();
            particleEffect = null;
        }
        manager.ObjectPool.ReturnObject(Child);
        Child = null;
        SpriteChild = null;
    }
}
