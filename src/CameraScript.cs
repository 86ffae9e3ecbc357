/*
 * Runs the client each frame from the main camera. Start wires up the game manager, input and
 * network handler, then sends a login Hello with the stored credentials and build string. Update
 * then handles network messages, input, the player's movement, the map and particles, in that
 * order. Once a player exists, the camera and the minimap camera follow the movement handler's
 * transform. The statics expose the camera, network and movement to other code.
 */
using Networking;
using System;
using UnityEngine;

public class CameraScript : MonoBehaviour
{
    internal const string BUILD_VERSION = "v0";
    internal const string MINOR_VERSION = "0.2";
    /// <summary>
    /// Evaluates to "v0.0.2" and is sent as the build version in Hello.
    /// </summary>
    internal const string FULL_BUILD = BUILD_VERSION + "." + MINOR_VERSION;

    /// <summary>
    /// Server address the client connects to, for the game and the account server alike. The
    /// environment variable SERVER_IP sets it; without it the players' server is used.
    /// </summary>
    internal static string IP = Environment.GetEnvironmentVariable("SERVER_IP") ?? "203.0.113.10";

    /// <summary>
    /// Credentials and character choice, set before this component starts; Start sends Username as
    /// the GUID and also sends Password.
    /// </summary>
    internal static string Username;
    internal static string Password;
    internal static ushort CharacterId;
    internal static bool newCharacter;
    internal static Material StaticShadedSpriteMat;
    /// <summary>
    /// Orthographic size applied to the minimap camera on every movement tick that returns a
    /// transform.
    /// </summary>
    internal static float MiniMapViewDistance = 20f;
    internal static NetworkHandler CurrentNetwork;
    internal static Camera self;
    internal static MovementHandler PlayerMovement;

    public Material ShadedSpriteMat;
    public Camera MinimapCamera;

    static GameManager manager;
    InputHandler input;

    void Start()
    {
        self = gameObject.GetComponent<Camera>();
        StaticShadedSpriteMat = ShadedSpriteMat;
        manager = GameManager.Initialize(this);
        input = InputHandler.Initialize(manager);
       
        CurrentNetwork = new NetworkHandler(manager);
        CurrentNetwork.BeginHandling();
        // The login goes out right after handling begins, with GameId -1 and empty map info.
        CurrentNetwork.SendMessage(new Hello()
        {
            GUID = Username,
            GameId = -1,
            Password = Password,
            BuildVersion = FULL_BUILD,
            MapInfo = Array.Empty<byte>()
        });
    }

    void Update()
    {
        // Messages are handled before input and movement, so both see the state from this frame's
        // messages.
        CurrentNetwork.ProcessMessages();
        input.Tick();

        if (PlayerMovement != null)
        {
            TickPlayerMovement();
        }

        manager.Map.Tick();
        ParticleHandler.Tick();
    }

    /// <summary>
    /// Copies the movement handler's position and rotation onto both cameras, and leaves them in
    /// place when the tick returns null.
    /// </summary>
    private void TickPlayerMovement()
    {
        var t = PlayerMovement.Tick();

        if (t == null)
        {
            return;
        }

        var minimapTransform = MinimapCamera.transform;
        var camTransform = transform;

        // z is fixed at -1 whatever the player's position.
        var pos = new Vector3(t.position.x, t.position.y, -1);
        camTransform.position = pos;
        minimapTransform.position = pos;
        MinimapCamera.transform.rotation = camTransform.rotation = t.rotation;
        MinimapCamera.GetComponent<Camera>().orthographicSize = MiniMapViewDistance;

        // With cameraOffset set to 1, only the main camera moves 3 units along its own up axis
        // after the rotation, so the player appears below centre; the minimap camera stays put.
        if (PlayerPrefs.GetInt("cameraOffset") == 1)
        {
            transform.Translate(new Vector3(0f, 3f, 0f));
        }
    }

    /// <summary>
    /// Movement is ticked once right away so both cameras jump to the new player before the next
    /// Update.
    /// </summary>
    internal void OnPlayerCreated(Player player)
    {
        PlayerMovement = new MovementHandler(player);
        TickPlayerMovement();
        LoadingHandler.StartAnimation(player);
        StatsButtonHandler.SetOwner(player);
    }

    public void OnInventoryExit()
    {
        InventoryDisplay.Toggle();
    }

    /// <summary>
    /// Clearing movement makes Update skip camera following until OnPlayerCreated runs again.
    /// </summary>
    internal void OnReconnect()
    {
        PlayerMovement = null;
    }
}
