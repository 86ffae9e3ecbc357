using System;
using System.Collections.Generic;
using Networking;
using System.Linq;
using System.Threading;
using UnityEngine;

internal sealed class Map
{
    /// <summary>
    /// The visual distance for background rendering in non-updateTick
    /// games
    /// </summary>
    private const int STATIC_VIEW_DISTANCE = 25;

    /// <summary>
    /// The squared distance of the view distance
    /// </summary>
    private const int STATIC_VIEW_DISTANCE_SQR =
        STATIC_VIEW_DISTANCE * STATIC_VIEW_DISTANCE;

    /// <summary>
    /// The game manager instance that this map
    /// belongs to
    /// </summary>
    private readonly GameManager manager;

    #region Non-UpdateTick Fields
    /// <summary>
    /// The z component of the rotation vector,
    /// in degrees, with range [0, 359]
    /// </summary>
    private static float zRotation;

    /// <summary>
    /// The sine of the z rotation
    /// </summary>
    internal static float RotationSin { get; private set; }

    /// <summary>
    /// The cosine of the z rotation
    /// </summary>
    internal static float RotationCos { get; private set; }
    #endregion

    internal static ushort CurrentPlayers, MaxPlayers;

    /// <summary>
    /// Sin and cos are computed once per rotation change instead of in every wall and sorting call.
    /// </summary>
    internal static float Rotation
    {
        get => zRotation;
        private set
        {
            zRotation = value;
            RotationSin = Mathf.Sin(value * Mathf.Deg2Rad);
            RotationCos = Mathf.Cos(value * Mathf.Deg2Rad);
        }
    }

    #region Gameplay Fields
    internal long PlayerId { get; private set; }
    internal Player Player { get; private set; }

    internal Dictionary<Tuple<long, byte>, Projectile> Projectiles;
    /// <summary>
    /// Removals are queued so Projectiles is not changed while Tick enumerates it.
    /// </summary>
    internal List<Tuple<long, byte>> ScheduledProjectileRemoval;
    internal Dictionary<long, SimpleEntity> Entities;
    internal Dictionary<IntPosition, Wall> Walls;
    internal bool UpdateWalls;
    private int WallUpdateCount;
    #endregion

    #region Rendering Fields
    internal UnityEngine.Tilemaps.Tilemap TileMap { get; private set; }
    internal UnityEngine.Tilemaps.Tilemap MinimapTileMap { get; private set; }
    internal Dictionary<IntPosition, GroundDescription> Tiles { get; private set; }
    internal Dictionary<
        IntPosition, SimpleEntity
    > StaticEntities; // Dictionary is used to increase -> call speed, all IntPositions are unique because
    // that is how it works server-side
    #endregion

    internal Map(
        UnityEngine.Tilemaps.Tilemap tileMap,
        GameManager manager
    )
    {
        TileMap = tileMap;
        this.manager = manager;

        PlayerId = -1L;

        MinimapTileMap = GameObject.Find("MinimapTilemap").GetComponent<UnityEngine.Tilemaps.Tilemap>();
        Entities = new Dictionary<long, SimpleEntity>();
        StaticEntities = new Dictionary<IntPosition, SimpleEntity>();
        Walls = new Dictionary<IntPosition, Wall>();

        Tiles = new Dictionary<IntPosition, GroundDescription>();
        Projectiles = new Dictionary<Tuple<long, byte>, Projectile>();
        ScheduledProjectileRemoval = new List<Tuple<long, byte>>();
    }

    /// <summary>
    /// Render processing, this function should render it's confirmed
    /// position that will have been calculated in UpdateTick, and it
    /// calculates it's render position
    /// </summary>
    internal void Tick()
    {
        EquipmentTooltipHandler.ClearItem();

        PartyManager.PreTick();

        // Walls and projectiles will always be tied to a specific location
        // Projectiles will be updated when created, and have forced render
        // updates, or their position will be determined solely by MoveMillis
        // which will be 0 on init
        // The wall pass on the pool thread takes the same lock, so it changes no face flags while
        // they are applied and its UpdateWalls is neither lost nor applied to only some walls.
        lock (Walls)
        {
            foreach (Wall wall in Walls.Values)
            {
                if (UpdateWalls)
                    wall.Update();
                wall.Tick();
            }
            UpdateWalls = false;
        }
        foreach (SimpleEntity entity in Entities.Values)
        {
            entity.Tick();
        }
        foreach (SimpleEntity staticEntity in StaticEntities.Values)
        {
            staticEntity.Tick();
        }
        foreach (Projectile proj in Projectiles.Values)
        {
            proj.Tick();
        }

        // Finishes removals queued during the frame, after all projectile ticks.
        foreach (Tuple<long, byte> id in ScheduledProjectileRemoval)
        {
            FinishRemoveProjectile(id);
        }
        ScheduledProjectileRemoval.Clear();

        PartyManager.PostTick();
    }

    /// <summary>
    /// The counter is raised before queuing, so any recalculation already running sees the new
    /// value and stops.
    /// </summary>
    internal void OnUpdatePacket()
    {
        WallUpdateCount++;

        // Runs on a pool thread, which reads Walls and sets UpdateWalls; the face meshes are moved
        // later by Tick on the caller of Tick.
        ThreadPool.QueueUserWorkItem(_ =>
        {
            RecalculateWallSides();
        });

        RenderStaticView();
    }

    internal void RenderStaticView()
    {
    }

    /// <summary>
    /// Updates the wall mesh for all walls of the map.
    /// </summary>
    internal void RecalculateWallSides()
    {
        //Represents the current WallUpdateCount, and will allow this process
        //to terminate early in the event another call is queued before
        //this function can complete.
        int incomingWallUpdateCount = WallUpdateCount;

        // AddWall takes the same lock, so a wall added by the next packet waits for this pass.
        lock (Walls)
        foreach (Wall wall in Walls.Values)
        {
            // A newer update packet arrived; its own pass will redo every wall.
            if (incomingWallUpdateCount < WallUpdateCount)
            {
                Debug.Log("UPDATE packet received while calculating wall sides to display, terminating process");
                return;
            }

            wall.EnableFaces();

            IntPosition pos = (IntPosition)wall.Position;
            // Half walls hide a face next to any wall. Full walls hide one only next to another
            // full wall, since a half wall does not cover their full-height side.
            if (wall is HalfWall)
            {
                if (WallPresent(new IntPosition(pos.X - 1, pos.Y))) wall.DisableFace(Wall.Faces.West);
                if (WallPresent(new IntPosition(pos.X + 1, pos.Y))) wall.DisableFace(Wall.Faces.East);
                if (WallPresent(new IntPosition(pos.X, pos.Y - 1))) wall.DisableFace(Wall.Faces.South);
                if (WallPresent(new IntPosition(pos.X, pos.Y + 1))) wall.DisableFace(Wall.Faces.North);
            }
            else
            {
                if (FullWallPresent(new IntPosition(pos.X - 1, pos.Y))) wall.DisableFace(Wall.Faces.West);
                if (FullWallPresent(new IntPosition(pos.X + 1, pos.Y))) wall.DisableFace(Wall.Faces.East);
                if (FullWallPresent(new IntPosition(pos.X, pos.Y - 1))) wall.DisableFace(Wall.Faces.South);
                if (FullWallPresent(new IntPosition(pos.X, pos.Y + 1))) wall.DisableFace(Wall.Faces.North);
            }
        }

        // Set only when the pass completes, so Tick applies a whole set of face flags.
        lock (Walls)
            UpdateWalls = true;
    }

    /// <summary>
    /// Called when the map rotates, and updates all
    /// functions related to rendering, namely
    /// rendering wall and entities appropriately.
    /// 
    /// This function should not be used in UpdateTick
    /// games, as rotation will only respond to
    /// Player movement commands
    /// </summary>
    /// <param name="z">The z direction to
    /// rotate the map by, where positive
    /// is counter-clockwise</param>
    internal void OnCameraRotate(float z)
    {
        // Rotation must be set before both PreRotation calls, and Wall's before HalfWall's,
        // because HalfWall uses the directions Wall sets.
        Rotation = z;
        Wall.PreRotation();
        HalfWall.PreRotation();

        // Any other walls must update sorting orders, since it is calculated
        // using the player position and that we rotated around. Entities have
        // no such cached values, and will be updated accordingly in their
        // Tick functions
        UpdateWalls = true;
        foreach (SimpleEntity entity in Entities.Values)
            entity.OnCameraRotation();
        foreach (SimpleEntity entity in StaticEntities.Values)
            entity.OnCameraRotation();
    }

    internal GroundDescription GetTile(Position pos)
    {
        return GetTile(pos.ToIntFloor());
    }

    /// <summary>
    /// A missing tile gives a default GroundDescription, not null.
    /// </summary>
    internal GroundDescription GetTile(IntPosition pos)
    {
        if (!Tiles.ContainsKey(pos))
            return new GroundDescription();
        return Tiles[pos];
    }
    internal IEnumerable<SimpleEntity> GetNearbyEntities(SimpleEntity source, float maxDistance)
    {
        float maxDistSqr = maxDistance * maxDistance;
        foreach (SimpleEntity entity in Entities.Values.Where(entity => Utils.DistSqr(entity, source.Position.X, source.Position.Y) <= maxDistSqr))
            yield return entity;
    }

    /// <summary>
    /// A cell is blocked if it has no tilemap tile, its ground is NoWalk, a wall occupies the
    /// square, or it holds a full wall.
    /// </summary>
    internal bool Passable(IntPosition pos)
    {
        if (
            TileMap.GetTile((Vector3Int)pos) == null ||
            GetTile(pos).NoWalk
        )
            return false;
        if (Walls.ContainsKey(pos) &&
            Walls[pos].ObjectDesc.OccupySquare
        )
            return false;
        if (FullWallPresent(pos))
            return false;
        return true;
    }

    /// <summary>
    /// Tests the four corners of the box. Example: at (3.5, 3.5) with size 0.4 the cells checked
    /// are (3,3) and (3,3) again, all inside one cell.
    /// </summary>
    internal bool Passable(Position pos, float boundingBoxSize)
    {
        Position checkpos = new Position(pos.X + boundingBoxSize, pos.Y - boundingBoxSize);
        if (!Passable(checkpos.ToIntFloor()))
            return false;
        checkpos = new Position(pos.X - boundingBoxSize, pos.Y - boundingBoxSize);
        if (!Passable(checkpos.ToIntFloor()))
            return false;
        checkpos = new Position(pos.X - boundingBoxSize, pos.Y + boundingBoxSize);
        if (!Passable(checkpos.ToIntFloor()))
            return false;
        checkpos = new Position(pos.X + boundingBoxSize, pos.Y + boundingBoxSize);
        if (!Passable(checkpos.ToIntFloor()))
            return false;
        return true;
    }

    internal bool FullWallPresent(IntPosition pos)
    {
        return Walls.ContainsKey(pos)
            && Walls[pos] != null &&
            !(Walls[pos] is HalfWall);
    }

    internal bool WallPresent(IntPosition pos)
    {
        return Walls.ContainsKey(pos) && Walls[pos] != null;
    }

    /// <summary>
    /// Replacing a wall disposes the old one so its face objects do not linger.
    /// </summary>
    internal void AddWall(IntPosition pos, Wall wall)
    {
        lock (Walls)
        if (!Walls.ContainsKey(pos))
            Walls.Add(pos, wall);
        else
        {
            Walls[pos].Dispose();
            Walls[pos] = wall;
        }
    }

    /// <summary>
    /// The id may be set only once per connection; OnReconnect resets it to -1.
    /// </summary>
    internal void SetPlayerId(long id)
    {
        if (PlayerId == -1L)
            PlayerId = id;
        else
            Debug.LogError("The incoming playerID has attempted to be switched! Ignoring request");
    }

    internal void AddPlayer(Player player)
    {
        // SetPlayerId must come first; otherwise the player is rejected and disposed.
        if (Player == null && PlayerId != -1L)
        {
            Player = player;
            Entities.Add(player.Id, player);
            DiscordController.GetInstance.OnPlayerAdded(player.ObjectDesc);
        }
        else
        {
            Debug.LogError("A player was added to the map, which already contains a player! Ignoring request and disposing player");
            player.Dispose();
        }
    }

    internal void AddEntity(long id, SimpleEntity entity)
    {
        if (!Entities.ContainsKey(id))
            Entities.Add(id, entity);
        else
        {
            // An existing entity with the same id is removed (vanished or disposed) before the new
            // one is added.
            RemoveEntity(id);
            Entities.Add(id, entity);
        }
    }

    internal void RemoveEntity(long id)
    {
        if (Entities.TryGetValue(id, out SimpleEntity entity))
        {
            // Vanish runs as a coroutine; the entry is removed from the map at once either way.
            if (entity is Character character && character.CanVanish())
                entity.CourotineLoader.StartCoroutine(character.Vanish());
            else
                entity.Dispose();
            Entities.Remove(id);
        }
    }

    internal void AddStatic(IntPosition pos, SimpleEntity entity)
    {
        if (!StaticEntities.ContainsKey(pos))
            StaticEntities.Add(pos, entity);
        else
        {
            RemoveStatic(pos);
            StaticEntities.Add(pos, entity);
        }
    }

    internal void RemoveStatic(IntPosition pos)
    {
        if (StaticEntities.TryGetValue(pos, out SimpleEntity entity))
        {
            if (entity is Character character && character.CanVanish())
                entity.CourotineLoader.StartCoroutine(character.Vanish());
            else
                entity.Dispose();
            StaticEntities.Remove(pos);
        }
    }

    internal void AddProjectile(Tuple<long, byte> id, Projectile proj)
    {
        if (!Projectiles.ContainsKey(id))
            Projectiles.Add(id, proj);
        else
        {
            Projectiles[id].Dispose();
            Projectiles[id] = proj;
        }
    }

    /// <summary>
    /// Throws if the id is absent. The object is disposed now, and the dictionary entry goes at the
    /// end of Tick.
    /// </summary>
    internal void RemoveProjectile(Tuple<long, byte> id)
    {
        Projectiles[id].Dispose();
        ScheduledProjectileRemoval.Add(id);
    }

    private void FinishRemoveProjectile(Tuple<long, byte> id)
    {
        Projectiles.Remove(id);
    }

    /// <summary>
    /// Everything is disposed before the collections are replaced, and the player id is reset so
    /// the next SetPlayerId is accepted. The Hello message is sent last, after the local state is
    /// empty.
    /// </summary>
    internal void OnReconnect(int GameId)
    {
        CameraScript.PlayerMovement.ResetRotation();

        foreach (KeyValuePair<long, SimpleEntity> ent in Entities)
            ent.Value.Dispose();
        Entities = new Dictionary<long, SimpleEntity>();

        foreach (KeyValuePair<IntPosition, SimpleEntity> ent in StaticEntities)
            ent.Value.Dispose();
        StaticEntities = new Dictionary<IntPosition, SimpleEntity>();

        foreach (KeyValuePair<IntPosition, Wall> wall in Walls)
            wall.Value.Dispose();
        Walls = new Dictionary<IntPosition, Wall>();

        foreach (Projectile proj in Projectiles.Values)
            proj.Dispose();
        Projectiles = new Dictionary<Tuple<long, byte>, Projectile>();

        MinimapTileMap.ClearAllTiles();

        TileMap.ClearAllTiles();
        Tiles = new Dictionary<IntPosition, GroundDescription>();

        Player = null;
        PlayerId = -1L;

        manager.GameLoader.OnReconnect();

        RecentChatHandler.Clear();

        CameraScript.CurrentNetwork.SendMessage(
            new Hello
            {
                GUID = CameraScript.Username,
                GameId = GameId,
                Password = CameraScript.Password,
                BuildVersion = "v0.0.2",
                MapInfo = Array.Empty<byte>()
            }
        );
    }
}
