/*
 * Scatters random tiles over a 40 by 40 area of this object's Tilemap at start.
 */
using System;
using UnityEngine;
using UnityEngine.Tilemaps;

public class StarRandomizer : MonoBehaviour {

    public TileBase[] Tile;

    private void Start() {
        System.Random r = new System.Random();
        for (int i = 0; i < 40; i++) {
            for (int j = 0; j < 40; j++) {
                // Each cell has a 1 in 10 chance, about 160 tiles over the 1600 cells, and picks a
                // tile uniformly from Tile.
                if (r.Next(0, 10) == 0) {
                    var tilemap = gameObject.GetComponent<Tilemap>();
                    tilemap.SetTile(new Vector3Int(i, j, 0), Tile[r.Next(0, Tile.Length)]);
                }
            }
        }
    }
}
