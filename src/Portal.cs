/*
 * An entity with a portal particle effect attached at 0.5 above its centre, scaled to the entity.
 * Only the one description name checked below gets a name label. Dispose stops the particle before
 * the base releases the object.
 */
using UnityEngine;
using System;

internal sealed class Portal : SimpleEntity, IDisposable
{
    private ParticleSystem particleEffect;
    
    internal Portal(ObjectStats stats, ObjectDescription objectDesc, GameManager manager) : base(stats,objectDesc,manager)
    {
        if(objectDesc.Name == "Gilgor's Realm Portal")
            AddName();
        particleEffect = ParticleHandler.CreateParticle("PortalParticle", Child.transform, new Position(0, 0.5f), false);
        if (particleEffect != null)
            GameObjectUtils.SetScale(particleEffect.gameObject, Child.transform.localScale);
    }
 
    public override void Dispose()
    {
        particleEffect?.Stop();
        particleEffect = null;
        base.Dispose();
    }
}
