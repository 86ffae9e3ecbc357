/*
 * Client-side character entity. It picks its sprite from the object description, eases its drawn
 * position toward the server position each tick, and animates spawn and removal by scaling the
 * sprite along one axis and then the other. Damage and notification texts are spawned on the
 * entity's canvas and animated by a coroutine through grow, settle and fade stages, and damage
 * arriving in quick succession is summed into one text. An HpBar is created once MaxHP is
 * positive. Coroutines run through CourotineLoader, and Dispose tears down the animation component
 * and HpBar before calling the base.
 */
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

internal class Character : SimpleEntity
{
    #region "Graphics"
    internal HpBar HpBar { get; private set; }
    TextMeshProUGUI stackText;
    /// <summary>
    /// While this is true, OnUpdate leaves the scale to the appear animation.
    /// </summary>
    bool appearing = false;
    #endregion

    AnimatedEntityHandler animation;
    #region "Graphics"
    /// <summary>
    /// Time of the last hit; Tick restores white once 0.25 s have passed since then.
    /// </summary>
    float LastHitTime = 0f;
    #endregion

    /// <summary>
    /// Subclasses can return false to skip the appear animation on creation.
    /// </summary>
    internal virtual bool CanVanish()
    {
        return true;
    }

    internal Character(ObjectStats stats, ObjectDescription objectDesc, GameManager manager, bool doOnUpdate = true) : base(stats, objectDesc, manager, doOnUpdate)
    {
        Child.name = $"gameEntity_{Id}";

        // Players start nearly invisible at scale 0.01 and are marked as appearing, so OnUpdate
        // does not restore their full size.
        if (this is Player)
        {
            GameObjectUtils.SetScale(Child, 0.01f, 0.01f, 0);
            appearing = true;
        }
        else if (CanVanish())
        {
            CourotineLoader.StartCoroutine(Appear());
        }
    }

    /// <summary>
    /// Chooses the sprite by texture type. Types 3 and 4 run SpriteCycle. Type 2 picks a random
    /// texture from the list. Type 1 uses the first texture plus an AnimatedEntityHandler that
    /// supplies frames each Tick. Type 0 and any other value use the first texture.
    /// </summary>
    protected override void SetSprite()
    {
        SpriteChild = Child.GetComponent<SpriteRenderer>();
        SpriteChild.sortingLayerName = "Entity";
        SpriteChild.material = CameraScript.StaticShadedSpriteMat;

        switch(ObjectDesc.Texture.Type)
        {
            case 4:
                CourotineLoader.StartCoroutine(SpriteCycle());
                break;

            case 2:
                SpriteChild.sprite = ObjectDesc.Textures[Manager.GlobalRandom.Next(0, ObjectDesc.Textures.Count)];
                break;

            case 1:
                SpriteChild.sprite = ObjectDesc.Textures.FirstOrDefault();
                animation = Child.AddComponent<AnimatedEntityHandler>();
                animation.Initialize(this);
                break;

            case 3:
                CourotineLoader.StartCoroutine(SpriteCycle());
                break;
            case 0:
            default:
                SpriteChild.sprite = ObjectDesc.Textures.FirstOrDefault();
                break;
        }

        // On a liquid tile, the chosen sprite is swapped for its sinking variant.
        if (Manager.Map.GetTile(Stats.Pos).Liquid)
        {
            SpriteChild.sprite = Utils.GetSinkingSprite(SpriteChild.sprite);
        }
    }

    internal override void Tick()
    {
        if (!Child.activeSelf)
        {
            return;
        }

        // Non-player positions ease toward the server position by 25 × deltaTime of the remaining
        // gap per frame, which is about 42% of the gap at 60 fps.
        if (!(this is Player) && !RenderedPosition.Equals(Position))
        {
            RenderedPosition.X += (Position.X - RenderedPosition.X) * 25 * Time.deltaTime;
            RenderedPosition.Y += (Position.Y - RenderedPosition.Y) * 25 * Time.deltaTime;
            RenderPosition();
        }

        CalculateSortingOrder();

        // The animation handler overwrites the sprite every tick, so the sinking swap below has to
        // be reapplied each time.
        if (animation != null)
        {
            SpriteChild.sprite = animation.GetSprite();
        }

        // The check uses the rendered position, so sinking follows what is drawn rather than the
        // server position.
        if (Manager.Map.GetTile(RenderedPosition).Liquid)
        {
            SpriteChild.sprite = Utils.GetSinkingSprite(SpriteChild.sprite);
        }

        if (LastHitTime + 0.25f < Time.time)
        {
            SpriteChild.color = Color.white;
        }
    }

    /// <summary>
    /// Starts both axes at 0.1 and grows the width to Size/100, then waits 0.1 s and grows the
    /// height; for example, Size 100 targets 1.0. The shader is swapped for the built-in text
    /// shader during the grow and restored at the end. Players also get a sound and a spawn
    /// particle partway through.
    /// </summary>
    internal IEnumerator Appear()
    {
        appearing = true;
        Shader originalShader = SpriteChild.material.shader;
        SpriteChild.material.shader = Shader.Find("GUI/Text Shader");

        GameObjectUtils.SetScale(Child, 0.1f, 0.1f, 0);
        while (SpriteChild.transform.localScale.x < Size / 100f)
        {
            yield return null;
            GameObjectUtils.SetScale(SpriteChild, SpriteChild.transform.localScale.x + GetTransitionSpeed(SpriteChild.transform.localScale.x), SpriteChild.transform.localScale.y, 0);
        }
        
        if(this is Player)
        {
            AudioHandler.PlaySound("Fantasy/Special Click 15");
        }

        yield return new WaitForSeconds(0.1f);
        if (this is Player)
        {
            ParticleHandler.CreatePlayerSpawnParticle(RenderedPosition);
        }

        while(SpriteChild.transform.localScale.y <= Size / 100f)
        {
            yield return null;
            GameObjectUtils.SetScale(SpriteChild, SpriteChild.transform.localScale.x, SpriteChild.transform.localScale.y + GetTransitionSpeed(SpriteChild.transform.localScale.y));
        }
        // Either loop can overshoot the target by one step, so both axes are set to the exact size
        // here.
        GameObjectUtils.SetScale(SpriteChild, Size / 100f, Size / 100f);
        // Clearing the flag hands scaling back to OnUpdate.
        appearing = false;
        SpriteChild.material.shader = originalShader;
    }

    internal override void OnUpdate(ObjectStats stat)
    {
        // The base stores the new stats first, so MaxHP and Size below are current.
        base.OnUpdate(stat);

        if (HpBar != null)
        {
            HpBar.Update();
        }
        else if (MaxHP > 0)
        {
            // The bar is created the first time a positive MaxHP arrives; entities whose MaxHP
            // stays 0 never get one.
            HpBar = new HpBar(this);
            HpBar.Update();
        }
        
        if(!appearing)
        {
            GameObjectUtils.SetScale(Child, Size/100f, Size / 100f);
        }
    }

    /// <summary>
    /// Per-frame scale step: pow(scale, -5) × 0.75 × deltaTime × Size/100, clamped to 0.01–0.15, so
    /// it is large while small and slow near full size. At 60 fps with Size 100, scale 0.1 hits the
    /// 0.15 cap, while scale 0.9 gives about 0.021.
    /// </summary>
    private float GetTransitionSpeed(float currentScale)
    {
        return Mathf.Clamp(Mathf.Pow(currentScale, -5f) * 0.75f * Time.deltaTime * Size / 100f, 0.01f, 0.15f);
    }

    /// <summary>
    /// Reverse of Appear. It hides the canvas, flattens the height to 0.05, waits 0.1 s, then
    /// shrinks the width until it reaches zero, disposes the entity and ends.
    /// </summary>
    internal IEnumerator Vanish()
    {
        if (HasCanvas())
        {
            Canvas.gameObject.SetActive(false);
        }

        // Clears any hit tint before the shader swap.
        SpriteChild.color = Color.white;
        SpriteChild.material.shader = Shader.Find("GUI/Text Shader");

        while (SpriteChild.transform.localScale.y > 0.05f)
        {
            GameObjectUtils.SetScale(SpriteChild, SpriteChild.transform.localScale.x, SpriteChild.transform.localScale.y - GetTransitionSpeed(SpriteChild.transform.localScale.y));
            yield return null;
        }
        GameObjectUtils.SetScale(SpriteChild, SpriteChild.transform.localScale.x, 0.05f);
        yield return new WaitForSeconds(0.1f);

        while (true)
        {
            GameObjectUtils.SetScale(SpriteChild, SpriteChild.transform.localScale.x - GetTransitionSpeed(SpriteChild.transform.localScale.x), SpriteChild.transform.localScale.y);
            if (SpriteChild.transform.localScale.x <= 0)
            {
                Dispose();
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Shoots projectile with custom item properties
    /// </summary>
    /// <param name="bulletId"></param>
    /// <param name="customDesc"></param>
    /// <param name="angle"></param>
    internal virtual void Shoot(byte bulletId, JsonItem.CustomProjectile customDesc, float angle, Position customPosition)
    {   
        // The projectile is registered in the map under its own Id.
        Projectile projectile = new Projectile(this, bulletId, customDesc, angle, customPosition);
        Manager.Map.AddProjectile(projectile.Id, projectile);

        if (animation != null)
        {
            // The stored angle is made non-negative; for example, -π/2 becomes 3π/2.
            animation.lastShotAngle = ConvertToPositiveRad(projectile.Angle);
            // Server-side players hold the shot pose for their weapon's shoot cooldown plus 50;
            // all other characters flag this tick's shot and use a fixed 500.
            if (this is ServerPlayer serverPlayer)
            {
                animation.shotAnimationCooldown = StatUtils.GetShootCooldown(serverPlayer, serverPlayer.Inventory[0]) + 50; //item 0 is always gun
            }

            else
            {
                animation.shotThisTick = true;
                animation.shotAnimationCooldown = 500f; //.5 seconds
            }
        }
    }

    /// <summary>
    /// Shoots from the character's current server position.
    /// </summary>
    internal virtual void Shoot(byte bulletId, JsonItem.CustomProjectile customDesc, float angle)
    {
        Shoot(bulletId, customDesc, angle, Position);
    }

    #region "Graphics" 
    /// <summary>
    /// The hit tint lasts until the first Tick after LastHitTime + 0.25 s.
    /// </summary>
    internal override void OnHit(Projectile proj)
    {
        base.OnHit(proj);

        LastHitTime = Time.time;
        SpriteChild.color = GameColors.HIT;
    }

    /// <summary>
    /// Spawns damage text when damage happens
    /// </summary>
    /// <param name="packet"></param>
    internal void OnDamage(Networking.Damage packet)
    {
        if (!HasCanvas())
        {
            return;
        }

        // A new damage text starts only when none is stacking, and later hits add into it. Normal
        // hits start as fully transparent red and fade in; pierce hits use the armor-break color.
        if(stackText == null)
        {
            stackText = ApplyNotification($"-{packet.Dmg}", packet.Pierce? GameColors.ArmorBreak : new Color(1,0,0,0), true);
        }

        else
        {
            // Strips the leading '-' and adds the new damage, so text "-12" followed by a hit of 5
            // becomes "-17".
            stackText.text = $"-{Utils.IntParseFast(stackText.text.Remove(0, 1)) + packet.Dmg}";
        }
    }

    /// <summary>
    /// Spawns a text from the DamageText prefab on the entity's canvas, half a unit above its
    /// origin and turned to the map rotation, then starts its animation. With removeStack set, the
    /// animation later clears stackText so the next hit starts a fresh text.
    /// </summary>
    internal TextMeshProUGUI ApplyNotification(string text, Color color, bool removeStack = false)
    {
        TextMeshProUGUI notificationText = Object.Instantiate(GamePrefabs.DamageText).GetComponent<TextMeshProUGUI>();

        notificationText.color = color;
        notificationText.transform.SetParent(Canvas.transform);

        GameObjectUtils.MoveLocal(notificationText.gameObject, 0, 0.5f, 0);
        GameObjectUtils.SetRotation(notificationText.gameObject, Map.Rotation);
        notificationText.text = text;

        CourotineLoader.StartCoroutine(NotificationText(notificationText, removeStack));

        return notificationText;
    }

    /// <summary>
    /// Animates damage text into scaling animation
    /// </summary>
    /// <param name="child">transform child of damage text</param>
    /// <param name="desiredScale">desiredScale</param>
    internal static void AnimateDamageTextScale(Transform child, Vector2 desiredScale)
    {
        // Each call moves the scale 7.5 × deltaTime of the remaining gap (about 12.5% at 60 fps),
        // so repeated calls approach the target without reaching it exactly; z is forced to 0.
        var ySpeedMultiplier = desiredScale.y - child.localScale.y;
        var xSpeedMultiplier = desiredScale.x - child.localScale.x;
        child.localScale = new Vector3(child.localScale.x + xSpeedMultiplier * 7.5f * Time.deltaTime, child.localScale.y + ySpeedMultiplier * 7.5f * Time.deltaTime, 0);
    }

    private IEnumerator NotificationText(TextMeshProUGUI textComponent, bool removeStack)
    {
        int stage = 0;
        // Horizontal drift in units per second, from -1/3 up to just under 1/3.
        float randomXvelocity = (float)(Manager.GlobalRandom.NextDouble() - .5f) / 1.5f;
            while (true)
        {
            yield return null;

            // The text rises 1.5 units per second from its start at 0.5, reaching 1 after about a
            // third of a second and 2 after one second.
            GameObjectUtils.MoveLocal(textComponent.gameObject,
                textComponent.transform.localPosition.x + randomXvelocity * Time.deltaTime,
                textComponent.transform.localPosition.y + 1.5f * Time.deltaTime, 0);

            // Stage 0 grows toward 1.4, stage 1 settles toward 1, and stage 2 fades. Fading in
            // takes precedence over the height checks, so stage changes wait until alpha reaches
            // 1.
            if (stage != 2 && textComponent.color.a < 1)
            {
                Utils.ChangeUIAlpha(textComponent, 5, true);
            }
            else if (textComponent.transform.localPosition.y >= 1)
            {
                // Reaching height 1 in stage 1 releases the stack slot and moves to stage 2.
                if(stage == 1)
                {
                    if (removeStack)
                    {
                        stackText = null;
                    }

                    stage = 2;
                }

                else if (textComponent.transform.localPosition.y >= 2)
                {
                    // From height 2 the text fades and shrinks toward zero each frame, and it is
                    // destroyed once alpha reaches 0.
                    if (textComponent.color.a > 0)
                    {
                        Utils.ChangeUIAlpha(textComponent, -5f, true);
                        AnimateDamageTextScale(textComponent.transform, new Vector2(0, 0));
                    }
                    else
                    {
                        Object.Destroy(textComponent.gameObject);
                        break;
                    }
                }
            }

            if (stage == 0)
            {
                AnimateDamageTextScale(textComponent.transform, new Vector2(1.4f, 1.4f));
                // The scale only approaches 1.4 and never reaches it, so 1.35 serves as the point
                // to switch to settling.
                if (textComponent.transform.localScale.x >= 1.35f)
                {
                    stage = 1;
                }
            }
            else if (stage == 1)
            {
                AnimateDamageTextScale(textComponent.transform, new Vector2(1f, 1f));
            }

        }
    }
    #endregion

    /// <summary>
    /// Adds full turns until the angle is non-negative; positive angles are returned unchanged,
    /// even above 2π.
    /// </summary>
    private float ConvertToPositiveRad(float angle)
    {
        while (angle < 0)
        {
            angle += 2 * Mathf.PI;
        }

        return angle;
    }

    /// <summary>
    /// The animation component is destroyed and the HpBar disposed before base disposal.
    /// </summary>
    public override void Dispose()
    {
        if (animation != null)
        {
            Object.Destroy(animation);
            animation = null;
        }

        animation = null;

        if(HpBar != null)
        {
            HpBar.Dispose();
            HpBar = null;
        }
        base.Dispose();
    }
}
