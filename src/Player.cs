/*
 * Adds what only the local player has to ServerPlayer: mana, level, experience and silver stats,
 * its equipment and inventory displays with the health, mana and level bars, firing of the weapon
 * in inventory slot 0, and hit reports to the server. Its RenderPosition is empty because
 * MovementHandler moves the transform directly and writes RenderedPosition back.
 */
using UnityEngine;

internal sealed class Player : ServerPlayer, IContainer
{
    /// <summary>
    /// Last position sent in a Move packet; MovementHandler compares against it to skip unchanged
    /// sends.
    /// </summary>
    internal Position LastPacket;
    private readonly EquipmentDisplay equipmentDisplay;
    private readonly InventoryDisplay inventoryDisplay;

    /// <summary>
    /// Per-shot projectile id. It is a byte, so it wraps from 255 back to 0.
    /// </summary>
    private byte nextBulletId;

    internal int MaxMP { get; private set; }
    internal int MPBoost { get; private set; }
    internal int MP { get; private set; }
    
    internal int Level { get; private set; }
    internal int Experience { get; private set; }
    internal int ExperienceGoal { get; private set; }
    
    /// <summary>
    /// The base is told not to run OnUpdate, because this override calls the displays, and they do
    /// not exist until the lines below.
    /// </summary>
    internal Player(ObjectStats stats, ObjectDescription objectDesc, GameManager manager) :
        base(stats, objectDesc, manager, false)
    {
        Child.AddComponent<BoxCollider>().size = new Vector3(100, 100, 0);
        LastPacket = new Position(0, 0);
        
        equipmentDisplay = new EquipmentDisplay(this);
        inventoryDisplay = new InventoryDisplay(this);
        
        // Runs only after both displays are built, which is why the base constructor skipped it.
        OnUpdate(Stats);
        RenderedPosition = Position;
        Manager.GameLoader.OnPlayerCreated(this);
    }

    internal override void OnUpdate(ObjectStats stat)
    {
        base.OnUpdate(stat);
        
        // Only the stats below are read here; the base handles the rest. MP is stored both here
        // and in PlayerStats[1] by the base.
        for (int i = 0; i < stat.Stats.Length; i++)
        {
            var value = stat.Stats[i].Value;
            switch (stat.Stats[i].Key)
            {
                case StatsType.MaximumMP:
                    MaxMP = (int) value;
                    break;
                case StatsType.MaximumMPBoost:
                    MPBoost = (int) value;
                    break;
                case StatsType.MP:
                    MP = (int) value;
                    break;
                case StatsType.Level:
                    Level = (int) value;
                    break;
                case StatsType.Exp:
                    Experience = (int) value;
                    break;
                case StatsType.NextLevelExp:
                    ExperienceGoal = (int) value;
                    break;
                case StatsType.GoldNum:
                    Manager.SilverDisplay.SetAmount((int) value);
                    break;
                default:
                    continue;
            }
        }
        
        equipmentDisplay.OnUpdate();
        inventoryDisplay.OnUpdate();

        HealthBarManager.OnUpdate(this);
        ManaBarManager.OnUpdate(this);
        LevelBarManager.OnUpdate(this);
    }

    /// <summary>
    /// The server moved the player, so the rendered position and the object are snapped at once;
    /// the empty RenderPosition would not move it.
    /// </summary>
    internal override void OnGoTo(Networking.GoTo packet)
    {
        base.OnGoTo(packet);
        RenderedPosition = Position;
        GameObjectUtils.Move(Child, RenderedPosition); 
    }

    internal override void Tick()
    {
        equipmentDisplay.Tick();
        inventoryDisplay.Tick();
        
        base.Tick();
    }

    /// <summary>
    /// Fires a fan of Shots projectiles centred on angle, spaced ArcGap degrees apart and each
    /// spawned 0.9 units out. With Shots 3 and ArcGap 10 the angles are angle minus 10°, angle, and
    /// angle plus 10°. Returns false when slot 0 is empty or the item has no projectiles.
    /// </summary>
    internal bool Shoot(float angle)
    {
        if (Inventory[0] == null || Inventory[0].BaseItem.Projectiles.Count < 1)
            return false;

        float arcOffset = angle - Inventory[0].BaseItem.ArcGap * Mathf.Deg2Rad *
                           ((Inventory[0].BaseItem.Shots - 1) / 2f);
        for (int i = 0; i < Inventory[0].BaseItem.Shots; i++)
        {
            // The server gets the same bullet id, angle and position as the local projectile
            // created next.
            CameraScript.CurrentNetwork.SendMessage(new Networking.PlayerShoot()
            {
                BulletId = nextBulletId, Angle = arcOffset,
                Position = RenderedPosition +
                           new Position(0.9f * Mathf.Cos(arcOffset), 0.9f * Mathf.Sin(arcOffset))
            });
            
            Shoot(nextBulletId, Inventory[0].BaseItem.Projectiles[0], arcOffset,
                RenderedPosition + new Position(0.9f * Mathf.Cos(arcOffset), 0.9f * Mathf.Sin(arcOffset)));
            
            arcOffset += Inventory[0].BaseItem.ArcGap * Mathf.Deg2Rad;
            nextBulletId++;
        }

        AudioHandler.PlayPitchedSound("Fantasy/Weapon UI 10", 1.75f);
        return true;
    }

    internal override void OnHit(Projectile proj)
    {
        base.OnHit(proj);
        // Reports the hit using the projectile's owner id and bullet id.
        CameraScript.CurrentNetwork.SendMessage(new Networking.PlayerHit{ObjectId = proj.Id.Item1, BulletId = proj.Id.Item2});
        AudioHandler.PlaySound("PlayerHurt");
    }

    protected override void RenderPosition(){}

    /// <summary>
    /// The collider and displays are removed before the base returns Child to the pool.
    /// </summary>
    public override void Dispose()
    {
        Object.Destroy(Child.GetComponent<BoxCollider>());
        Inventory = null;
        equipmentDisplay.Dispose();
        inventoryDisplay.Dispose();
        base.Dispose();
    }
}
