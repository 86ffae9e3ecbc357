/*
 * Applies a world update in a fixed order: tile changes, new dynamic objects, removed objects, new
 * statics, removed statics, then the map's OnUpdatePacket hook. Tiles update the map's tile table
 * and both tilemaps. Objects become entity kinds according to the Class string of their
 * description. The object whose id equals the map's player id becomes the local Player rather than
 * a remote entity.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Networking
{
    internal sealed class UpdateHandler : MessageHandlers<Update>
    {
        public override Message.MessageID ID => Message.MessageID.UPDATE;

        protected override void HandlePacket(Update packet,
            GameManager manager)
        {
            for (var i = 0; i < packet.Tiles.Length; i++)
            {
                var tile = packet.Tiles[i];
                // Tile types missing from the game data are skipped.
                if (!manager.GameData.tiles.TryGetValue(tile.Tile,
                        out var desc)) continue;

                // Next's upper bound is exclusive, so the index falls in 0..Count-1. The same
                // texture goes to the main tilemap and the minimap, so the two match.
                TileBase tileRandom = desc.Textures[manager.GlobalRandom.Next(0, desc.Textures.Count)];
                manager.Map.Tiles[new IntPosition(tile.X, tile.Y)] = desc;
                manager.Map.TileMap.SetTile(new Vector3Int(tile.X, tile.Y, 0), tileRandom);
                manager.Map.MinimapTileMap.SetTile(new Vector3Int(tile.X, tile.Y, 0), tileRandom);

                // variation in orientation
                if (desc.RandomOrientation)
                {
                    // Next(0, 4) gives 0 to 3, so the tile turns 0, 90, 180 or 270 degrees about
                    // Z. Only the main tilemap is rotated.
                    Quaternion quat = Quaternion.Euler(0, 0, manager.GlobalRandom.Next(0, 4) * 90);
                    manager.Map.TileMap.SetTransformMatrix(new Vector3Int(tile.X, tile.Y, 0), Matrix4x4.TRS(Vector3.zero, quat, Vector3.one));
                }
            }

            for (var i = 0; i < packet.NewObjects.Length; i++)
            {
                var def = packet.NewObjects[i];
                // Each new object other than the local player is built by its Class. GameObject
                // and unlisted classes become Characters, while wall and decor classes are logged
                // and not added.
                if (def.Stats.Id != manager.Map.PlayerId)
                {
                    var objDesc = manager.GameData.objects[def.ObjectType];

                    switch (objDesc.Class)
                    {
                        case "Portal":
                            manager.Map.AddEntity(def.Stats.Id,
                                new Portal(def.Stats, objDesc, manager));
                            break;
                        case "GameObject":
                            manager.Map.AddEntity(def.Stats.Id,
                                new Character(def.Stats, objDesc, manager,true));
                            break;
                        case "Player":
                            manager.Map.AddEntity(def.Stats.Id,
                                new ServerPlayer(def.Stats, objDesc, manager, true));
                            break;
                        case "Wall":
                        case "Decor":
                        case "HalfWall":
                            Debug.LogError(
                                "Cannot load " + objDesc.Class + " as dynamic object");
                            break;
                        case "Container":
                            manager.Map.AddEntity(def.Stats.Id,
                                new Container(def.Stats, objDesc,
                                    manager));
                            break;
                        default:
                            manager.Map.AddEntity(def.Stats.Id,
                                new Character(def.Stats, objDesc, manager, true));
                            break;
                    }
                }
                else
                {
                    // The local player is built as a Player and added through AddPlayer, not
                    // AddEntity.
                    manager.Map.AddPlayer(new Player(def.Stats, manager.GameData.objects[def.ObjectType], manager));
                }
            }

            // Removals by object id run after this packet's additions.
            for (var i = 0; i < packet.RemovedObjectIds.Length; i++)
                manager.Map.RemoveEntity(packet.RemovedObjectIds[i]);

            // Statics are keyed by their position converted to IntPosition. Walls and half walls
            // go to AddWall, and decor and characters go to AddStatic. Container, portal and
            // player classes are logged and skipped.
            for (var i = 0; i < packet.NewStatics.Length; i++)
            {
                var def = packet.NewStatics[i];
                var objDesc = manager.GameData.objects[def.ObjectType];
                
                switch (objDesc.Class)
                {
                    case "Decor":
                        manager.Map.AddStatic((IntPosition)def.Stats.Pos, new Decor(def.Stats, objDesc, manager));
                        break;
                    case "GameObject":
                        manager.Map.AddStatic((IntPosition)def.Stats.Pos, new Character(def.Stats, objDesc, manager, true));
                        break;
                    case "Container":
                    case "Portal":
                    case "Player":
                        Debug.LogError("Cannot load " + objDesc.Class + " as static object");
                        break;
                    case "Wall":
                        manager.Map.AddWall((IntPosition)def.Stats.Pos,
                            new Wall(def.Stats, objDesc, manager));
                        break;
                    case "HalfWall":
                        manager.Map.AddWall((IntPosition)def.Stats.Pos,
                            new HalfWall(def.Stats, objDesc, manager));
                        break;
                    default:
                        manager.Map.AddStatic((IntPosition)def.Stats.Pos,
                            new Character(def.Stats, objDesc, manager, true));
                        break;
                }
            }
                

            for (var i = 0; i < packet.RemovedStatics.Length; i++)
                manager.Map.RemoveStatic(packet.RemovedStatics[i]);

            manager.Map.OnUpdatePacket();
        }
    }
}
