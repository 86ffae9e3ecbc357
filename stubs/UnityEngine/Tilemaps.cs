// Stand-in for UnityEngine's Grid and UnityEngine.Tilemaps (no rendering): a Tilemap keeps its tiles
// by cell; SetTile asks the tile for its TileData (TileBase.GetTileData) and keeps the sprite, colour,
// transform and flags it gives, as Unity does; cells map to world space through the Grid's cell size
// and the Tilemap's transform.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class GridLayout : Behaviour
    {
        internal Vector3 m_CellSize = new Vector3(1, 1, 0);

        public virtual Vector3 cellSize => m_CellSize;

        /// <summary>A cell size of 0 on an axis (z by default) gives cell 0 on it.</summary>
        public Vector3Int LocalToCell(Vector3 local)
        {
            Vector3 s = cellSize;
            return new Vector3Int(
                s.x == 0 ? 0 : Mathf.FloorToInt(local.x / s.x),
                s.y == 0 ? 0 : Mathf.FloorToInt(local.y / s.y),
                s.z == 0 ? 0 : Mathf.FloorToInt(local.z / s.z));
        }

        public Vector3Int WorldToCell(Vector3 world) => LocalToCell(transform.InverseTransformPoint(world));
    }

    public sealed class Grid : GridLayout
    {
        public new Vector3 cellSize
        {
            get => m_CellSize;
            set => m_CellSize = value;
        }
    }
}

namespace UnityEngine.Tilemaps
{
    [Flags]
    public enum TileFlags
    {
        None = 0,
        LockColor = 1,
        LockTransform = 2,
        LockAll = LockColor | LockTransform,
    }

    public struct TileData
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; }
        public Matrix4x4 transform { get; set; }
        public TileFlags flags { get; set; }
    }

    /// <summary>The view of a Tilemap that tiles are given in GetTileData.</summary>
    public class ITilemap
    {
        private readonly Tilemap m_Tilemap;

        internal ITilemap(Tilemap tilemap) => m_Tilemap = tilemap;

        public TileBase GetTile(Vector3Int position) => m_Tilemap.GetTile(position);
        public Sprite GetSprite(Vector3Int position) => m_Tilemap.GetSprite(position);
    }

    public abstract class TileBase : ScriptableObject
    {
        public virtual void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
        {
        }
    }

    public class Tile : TileBase
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Matrix4x4 transform { get; set; } = Matrix4x4.identity;
        public TileFlags flags { get; set; } = TileFlags.LockColor;

        public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
        {
            tileData.sprite = sprite;
            tileData.color = color;
            tileData.transform = transform;
            tileData.flags = flags;
        }
    }

    public sealed class Tilemap : GridLayout
    {
        internal struct Cell
        {
            internal TileBase tile;
            internal Sprite sprite;
            internal Color color;
            internal Matrix4x4 transform;
            internal TileFlags flags;
        }

        internal Dictionary<Vector3Int, Cell> m_Cells = new Dictionary<Vector3Int, Cell>();

        /// <summary>Tint of the whole map.</summary>
        public Color color { get; set; } = Color.white;

        public override Vector3 cellSize
        {
            get
            {
                Grid grid = transform.m_Parent?.m_GameObject.GetComponentInParent<Grid>(true);
                return grid is null ? m_CellSize : grid.cellSize;
            }
        }

        /// <summary>A null tile clears the cell.</summary>
        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile is null)
                m_Cells.Remove(position);
            else
                Fill(position, tile);
        }

        private void Fill(Vector3Int position, TileBase tile)
        {
            TileData data = new TileData { color = Color.white, transform = Matrix4x4.identity, flags = TileFlags.LockColor };
            tile.GetTileData(position, new ITilemap(this), ref data);
            m_Cells[position] = new Cell { tile = tile, sprite = data.sprite, color = data.color, transform = data.transform, flags = data.flags };
        }

        public TileBase GetTile(Vector3Int position) => m_Cells.TryGetValue(position, out Cell c) ? c.tile : null;

        public T GetTile<T>(Vector3Int position) where T : TileBase => GetTile(position) as T;

        public Sprite GetSprite(Vector3Int position) => m_Cells.TryGetValue(position, out Cell c) ? c.sprite : null;

        /// <summary>Ignored where the tile locks its transform.</summary>
        public void SetTransformMatrix(Vector3Int position, Matrix4x4 value)
        {
            if (m_Cells.TryGetValue(position, out Cell c) && (c.flags & TileFlags.LockTransform) == 0)
            {
                c.transform = value;
                m_Cells[position] = c;
            }
        }

        public void ClearAllTiles() => m_Cells.Clear();

        /// <summary>The lowest used cell; with size, the box the used cells fill.</summary>
        public Vector3Int origin => m_Cells.Count == 0 ? Vector3Int.zero : new Vector3Int(m_Cells.Keys.Min(c => c.x), m_Cells.Keys.Min(c => c.y), 0);

        public Vector3Int size => m_Cells.Count == 0 ? Vector3Int.zero :
            new Vector3Int(m_Cells.Keys.Max(c => c.x) + 1 - origin.x, m_Cells.Keys.Max(c => c.y) + 1 - origin.y, 1);
    }
}
