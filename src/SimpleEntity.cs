/*
 * Base visual for map objects. It leases a pooled GameObject and sets its sprite, which is static,
 * random or cycled by a coroutine. It may add a minimap marker, a light and a world-space canvas
 * for a name label. RenderedPosition is kept apart from Position: Tick snaps one to the other,
 * re-sorts, and swaps in the sinking sprite over liquid. The constructor calls the virtual
 * HasCanvas, OnMinimap and SetSprite, so overrides run before derived constructors. Dispose
 * returns pooled objects and stops the coroutines.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using System.Linq;

internal class SimpleEntity : Entity
{
    internal Position RenderedPosition;
    internal GameObject Child { get; private set; }
    internal GameObject MinimapChild { get; private set; }
    internal EntityCourotineLoader CourotineLoader { get; private set; }

    internal SpriteRenderer SpriteChild { get; set; }
    internal Canvas Canvas { get; private set; }

    protected TextMeshProUGUI NameText;

    /// <summary>
    /// Called from the constructor, so overrides cannot use fields set by a derived constructor.
    /// </summary>
    internal virtual bool HasCanvas()
    {
        return true;
    }

    internal virtual bool OnMinimap()
    {
        return true;
    }
    
    internal SimpleEntity(ObjectStats stats, ObjectDescription objectDesc, GameManager manager, bool doOnUpdate = true) : base(stats, objectDesc, manager)
    {
        // Light needs the setting on, a colour, and either LightProb of 0 or less or a roll of
        // 0–99 below LightProb; LightProb 30 gives a 30% chance.
        bool enableLight = PlayerPrefs.GetInt("lighting", 0) == 1 && !ObjectDesc.LightColor.IsNullOrWhiteSpace() && 
                    (ObjectDesc.LightProb <= 0 || ObjectDesc.LightProb > 0 && Manager.GlobalRandom.Next(0, 100) < ObjectDesc.LightProb);
        Child = manager.ObjectPool.LeaseObject(enableLight);
        Child.name = "simpleEntity_" + Id;
        CourotineLoader = Child.AddComponent<EntityCourotineLoader>();
        
        SetSprite();
        
        if(OnMinimap())
            AddMinimap();
        
        if(enableLight)
           SetLight();
      
        if (HasCanvas())
        {
            Canvas = Object.Instantiate(GamePrefabs.GameEntityCanvas).GetComponent<Canvas>();
            Canvas.transform.SetParent(Child.transform);
            Canvas.worldCamera = CameraScript.self;
            Canvas.transform.localPosition = Vector3.zero;
        }
        
        // With false, the subclass must apply stats and position itself, as Player does.
        if (doOnUpdate)
        {
            OnUpdate(Stats);
            RenderedPosition = Position;
            RenderPosition();
        }

        OnCameraRotation();
    }

    private void SetLight()
    {
        var light = Child.GetComponent<UnityEngine.Experimental.Rendering.Universal.Light2D>();
        light.color = ObjectDesc.LightColorProcessed;
        light.intensity = ObjectDesc.LightIntensity/100;
    }
    
    protected virtual void SetSprite()
    {
        SpriteChild = Child.GetComponent<SpriteRenderer>();
        SpriteChild.sortingLayerName = "Entity";
        SpriteChild.material = CameraScript.StaticShadedSpriteMat;
        // Type 3 cycles in order and type 4 cycles randomly, both through SpriteCycle. Type 2
        // picks one random texture. Type 1 logs an error and falls back to the first texture.
        switch (ObjectDesc.Texture.Type)
        {
            case 4:
                CourotineLoader.StartCoroutine(SpriteCycle());
                break;
            case 2:
                SpriteChild.sprite = ObjectDesc.Textures[Manager.GlobalRandom.Next(0, ObjectDesc.Textures.Count)];
                break;
            case 1:
                SpriteChild.sprite = ObjectDesc.Textures.FirstOrDefault();
                Debug.LogError("SimpleEntities cannot use animated textures. Entity: " + ObjectDesc.Name);
                break;
            case 3:
                CourotineLoader.StartCoroutine(SpriteCycle());
                break;
            default:
                SpriteChild.sprite = ObjectDesc.Textures.FirstOrDefault();
                break;
        }
        
        // At spawn the liquid test uses the stat position, because RenderedPosition is not set
        // yet.
        if(Manager.Map.GetTile(Stats.Pos).Liquid)
            SpriteChild.sprite = Utils.GetSinkingSprite(SpriteChild.sprite);
    }

    protected void AddMinimap()
    {
        if (OnMinimap())
        {
            MinimapChild = Manager.ObjectPool.LeaseObject();
            MinimapChild.name = "minimapSprite";
            MinimapChild.layer = 9;
            MinimapChild.transform.SetParent(Child.transform);
            SpriteRenderer sr = MinimapChild.GetComponent<SpriteRenderer>();
            sr.material = EmbeddedData.NoLightMaterial;
            sr.sortingLayerName = "MinimapEntity";
            sr.sprite = Manager.GameData.GetSprite("Objects", 6);
            // Colour: enemy class, then the local Player, otherwise another player.
            sr.color = ObjectDesc.Class == "Enemy" ? GameColors.MINIMAP_ENEMY : this is Player ? GameColors.MINIMAP_SELF : GameColors.MINIMAP_OTHERPLAYER;
            GameObjectUtils.SetScale(MinimapChild.transform, 1.5f, 1.5f);       
        }
    }

    protected void AddName()
    {
        // The label is parented to the canvas, so without one no label is made.
        if (!HasCanvas())
            return;
        
        NameText = Object.Instantiate(GamePrefabs.GameEntityNameText).GetComponent<TextMeshProUGUI>();
        NameText.transform.SetParent(Canvas.transform);
        GameObjectUtils.SetScale(NameText, 1f, 1f);
        GameObjectUtils.MoveLocal(NameText.gameObject,0,-0.3f);
        GameObjectUtils.SetRotation(NameText.gameObject, Map.Rotation);
        NameText.text = Name;
    }

    /// <summary>
    /// Snaps rendered to logical position with no interpolation, then re-sorts every tick.
    /// </summary>
    internal virtual void Tick()
    {
        if (!RenderedPosition.Equals(Position))
        {
            RenderedPosition = Position;
            RenderPosition();
        }

        CalculateSortingOrder();

        if(Manager.Map.GetTile(RenderedPosition).Liquid)
            SpriteChild.sprite = Utils.GetSinkingSprite(SpriteChild.sprite);
    }

    protected IEnumerator SpriteCycle()
    {
        int textureCycleIndex = 0;

        while (true)
        {
            switch (ObjectDesc.Texture.Type)
            {
                case 3:
                    // Pre-increment, so the first sprite shown is index 1 mod Count; with one
                    // texture it is always index 0.
                    SpriteChild.sprite = ObjectDesc.Textures[++textureCycleIndex % ObjectDesc.Textures.Count];
                    break;
                case 4:
                    SpriteChild.sprite = ObjectDesc.Textures[Manager.GlobalRandom.Next(0, ObjectDesc.Textures.Count)];
                    break;
            }

            if(Manager.Map.GetTile(RenderedPosition).Liquid)
                SpriteChild.sprite = Utils.GetSinkingSprite(SpriteChild.sprite);
            
            // CycleSpeed is in milliseconds.
            yield return new WaitForSeconds(ObjectDesc.Texture.CycleSpeed / 1000f);
        }
    }

    internal override void OnUpdate(ObjectStats stat)
    {
        base.OnUpdate(stat);

        if (NameText != null)
            NameText.text = Name;

        // Non-Character entities scale by Size as a percentage, so 150 gives 1.5.
        if (!(this is Character))
            GameObjectUtils.SetScale(Child, Size / 100f, Size / 100f);
    }

    protected virtual void RenderPosition()
    {
        GameObjectUtils.Move(Child, RenderedPosition.X, RenderedPosition.Y, 0);
    }
    
    internal virtual void OnCameraRotation()
    {
        GameObjectUtils.SetRotation(Child, Map.Rotation);
        if(HasCanvas())
            GameObjectUtils.SetRotation(Canvas.gameObject, Map.Rotation);
    }
    
    /// <summary>
    /// Depth relative to the player, offset by 25 and by the sprite's pivot fraction. The map
    /// rotation picks which axis dominates, weighted 2500, with the other axis weighted 25 as a
    /// tiebreak. At rotation 0, an entity lower on screen has a larger adjustedY and draws on top.
    /// Does nothing before the player exists.
    /// </summary>
    internal void CalculateSortingOrder()
    {
        if (Manager.Map.Player == null)
            return;
            
        var adjustedX = Manager.Map.Player.RenderedPosition.X - 25 - RenderedPosition.X +
                        (SpriteChild.sprite.pivot.x / SpriteChild.sprite.rect.width);
        var adjustedY = Manager.Map.Player.RenderedPosition.Y - 25 - RenderedPosition.Y +
                        (SpriteChild.sprite.pivot.y / SpriteChild.sprite.rect.height);
        if (Map.Rotation >= 135 && Map.Rotation <= 225)
            SpriteChild.sortingOrder = -(int) ((adjustedY) * 2500 - 25 * (Map.RotationSin > 0 ? -adjustedX : adjustedX));
        else if (Map.Rotation >= 45 && Map.Rotation <= 135)
            SpriteChild.sortingOrder = -(int) ((adjustedX) * 2500 - 25 * (Map.RotationCos > 0 ? adjustedY : -adjustedY));
        else if (Map.Rotation >= 225 && Map.Rotation <= 315)
            SpriteChild.sortingOrder = (int) ((adjustedX) * 2500 - 25 * (Map.RotationCos > 0 ? -adjustedY : adjustedY));
        else
            SpriteChild.sortingOrder = (int) ((adjustedY) * 2500 - 25 * (Map.RotationSin > 0 ? adjustedX : -adjustedX));
        
        // The canvas uses the same order so the name draws with its sprite.
        if(HasCanvas())
            Canvas.sortingOrder = SpriteChild.sortingOrder;
    }

    internal virtual void OnHit(Projectile proj)
    {
        ParticleHandler.CreateHitParticle(RenderedPosition, SpriteChild);
    }

    /// <summary>
    /// The canvas is destroyed and both pooled objects returned before the coroutines stop and the
    /// loader component is destroyed.
    /// </summary>
    public override void Dispose()
    {
        if (HasCanvas())
        {
            Object.Destroy(Canvas.gameObject);
            Canvas = null;
        }
        
        Manager.ObjectPool.ReturnObject(Child);
        if (MinimapChild != null)
            Manager.ObjectPool.ReturnObject(MinimapChild);
        Child = null;
        SpriteChild = null;
        MinimapChild = null;
        NameText = null;
        CourotineLoader.StopAllCoroutines();
        Object.Destroy(CourotineLoader);
        CourotineLoader = null;
        base.Dispose();
    }
}
