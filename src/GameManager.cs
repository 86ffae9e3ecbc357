using System;
using Networking;
using UnityEngine;

internal class GameManager
{
    internal static GameManager GetInstance;

    internal EmbeddedData GameData;
    internal Map Map;
    internal System.Random GlobalRandom;
    internal CameraScript GameLoader;
    internal EntityPool ObjectPool;
    internal SilverDisplay SilverDisplay;

    /// <summary>
    /// Gets the game manager instance, working as a singleton
    /// </summary>
    /// <param name="parent">The camera script, which is the parent
    /// of this script</param>
    /// <returns></returns>
    internal static GameManager Initialize(CameraScript parent)
    {
        if (GetInstance == null)
            return GetInstance = new GameManager(parent);
        return GetInstance;
    }

    /// <summary>
    /// Initializes a game manager instance
    /// </summary>
    /// <param name="parent">The camera script, which should be
    /// the parent of the gameObject that is calling the constructor</param>
    private GameManager(CameraScript parent)
    {
        // Parent
        GameLoader = parent;

        // The scene must contain "Grid" with a Tilemap child and a "SidebarHolder"; Find returns
        // null otherwise.
        GameData = TitleScreenController.GameData;
        ObjectPool = new EntityPool();
        Map = new Map(
            GameObject
                .Find("Grid")
                .GetComponentInChildren<UnityEngine.Tilemaps.Tilemap>(),
            this
        );
        GlobalRandom = new System.Random();

        SilverDisplay = new SilverDisplay(GameObject.Find("SidebarHolder").transform, GameData, new Vector2(525, 525));
        SilverDisplay.SetScale(3, 3);

        // Loading starts last, after every field it may read has been assigned.
        LoadingHandler.Load("Nexus", this);
    }
}
