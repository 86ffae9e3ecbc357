using System;
using UnityEngine;
using UnityEngine.Rendering;

internal class Wall : Entity
{
    /// <summary>
    /// disabledFaces is indexed by (int)Faces, so reordering or adding members changes which slot
    /// each face uses.
    /// </summary>
    internal enum Faces : byte
    {
        Top,
        North,
        South,
        East,
        West
    }

    #region Prefabs/Shared Resources
    // Generic prefab to clone
    private static readonly GameObject baseFace;
    private static readonly GameObject baseWall;

    // Shared cache values
    private static Vector3 cachedTopPosition;

    // Shared cache meshes
    private static readonly Mesh xMesh;
    private static readonly Mesh yMesh;

    /// <summary>
    /// The X direction to be shown on the
    /// wall. This value is faster to cache
    /// and mutate rather than constantly calling
    /// Map.Rotation
    /// </summary>
    protected static Faces cachedXDir;

    /// <summary>
    /// The Y direction to be shown on the
    /// wall. This value is faster to cache
    /// and mutate rather than constantly
    /// calling Map.Rotation
    /// </summary>
    protected static Faces cachedYDir;

    /// <summary>
    /// Templates that every wall clones. They are parked at z = -100 so the templates themselves
    /// stay away from the map.
    /// </summary>
    static Wall()
    {
        baseFace = new GameObject(
            "baseFace",
            typeof(SpriteRenderer)
        );
        baseWall = new GameObject(
            "baseWall",
            typeof(MeshRenderer),
            typeof(MeshFilter)
        );
        baseFace.transform.position = baseWall.transform.position = new Vector3(0, 0, -100);

        MeshRenderer _r = baseWall.GetComponent<MeshRenderer>();
        // Faces share one shaded sprite material. Shadows and dynamic occlusion are turned off for
        // every clone.
        _r.material = CameraScript.StaticShadedSpriteMat;
        _r.allowOcclusionWhenDynamic = false;
        _r.shadowCastingMode = ShadowCastingMode.Off;

        baseFace.GetComponent<SpriteRenderer>().material = CameraScript.StaticShadedSpriteMat;

        _r.sortingLayerName = SORTING_LAYER;
        baseWall.layer = 10;
        // Top faces go in their own "TopWall" sorting layer. Side faces sort inside "Entity"
        // together with other objects.
        baseFace.GetComponent<SpriteRenderer>().sortingLayerName = "TopWall";
        baseFace.layer = 10;

        cachedTopPosition = new Vector3();

        // Marked dynamic because PreRotation rewrites the vertices on every camera rotation.
        yMesh = MESH();
        yMesh.MarkDynamic();
        yMesh.Optimize();

        xMesh = MESH();
        xMesh.MarkDynamic();
        xMesh.Optimize();

        PreRotation();
    }
    #endregion

    #region Rendering Values

    /// <summary>
    /// The sorting layer to render Walls in
    /// </summary>
    private const string SORTING_LAYER = "Entity";

    /// <summary>
    /// The way to connect the mesh's vertices
    /// </summary>
    private static readonly int[] TRIANGLES = new int[]
    {
        0,
        2,
        1,
        2,
        3,
        1
    };

    /// <summary>
    /// The mesh UV mapping, correction is performed
    /// automatically, so 0...1 (percentage) format
    /// should be fine.
    /// </summary>
    private static readonly Vector2[] UV = new Vector2[]
    {
        new Vector2(0, 0),
        new Vector2(1, 0),
        new Vector2(0, 1),
        new Vector2(1, 1)
    };

    #endregion

    #region Rendering Details
    /// <summary>
    /// The object transform for the top face
    /// </summary>
    protected readonly GameObject topFace;

    /// <summary>
    /// The object transform for the X face
    /// </summary>
    protected readonly GameObject xFace;

    /// <summary>
    /// The object transform for the Y face
    /// </summary>
    protected readonly GameObject yFace;

    /// <summary>
    /// The renderer for the top face
    /// </summary>
    protected readonly SpriteRenderer topRenderer;

    /// <summary>
    /// The renderer for the X face
    /// </summary>
    protected readonly MeshRenderer xRenderer;

    /// <summary>
    /// The renderer for the Y face
    /// </summary>
    protected readonly MeshRenderer yRenderer;

    /// <summary>
    /// A list of the faces that should not be
    /// rendered for this wall
    /// </summary>
    protected readonly bool[] disabledFaces;
    #endregion

    /// <summary>
    /// Mesh rewritten by PreRotation. TRIANGLES and UV arrays are shared by all meshes.
    /// </summary>
    protected static Mesh MESH()
    {
        return new Mesh
        {
            vertices = VERTICES(),
            triangles = TRIANGLES,
            uv = UV
        };
    }

    /// <summary>
    /// A fresh array on each call, so callers may index or change it without touching other meshes.
    /// </summary>
    private static Vector3[] VERTICES()
    {
        return new Vector3[]
        {
            new Vector3(0, 0, 0),
            new Vector3(1, 0, 0),
            new Vector3(0, 1, 0),
            new Vector3(1, 1, 0)
        };
    }

    /// <summary>
    /// Sets up all the meshes, as well as occlusion
    /// calculations when a rotation occurs.
    /// </summary>
    internal static void PreRotation()
    {
        // Offset of the top face from the base. At 90 degrees sin = 1 and cos = 0, so the top is
        // drawn at (X - 1, Y).
        float rad = Map.Rotation * Mathf.Deg2Rad;
        cachedTopPosition.x = Mathf.Sin(rad);
        cachedTopPosition.y = Mathf.Cos(rad);

        // The two base vertices follow the rotation while the two top vertices stay fixed, which
        // skews the side face toward the viewer.
        yMesh.SetVertices(new Vector3[]
        {
            new Vector2(cachedTopPosition.x, 1 - cachedTopPosition.y),
            new Vector2(1 + cachedTopPosition.x, 1 - cachedTopPosition.y),
            VERTICES()[2],
            VERTICES()[3]
        });
        yMesh.RecalculateBounds();
        yMesh.Optimize();

        xMesh.SetVertices(new Vector3[]
        {
            new Vector2(-cachedTopPosition.y, 1 - cachedTopPosition.x),
            new Vector2(1 - cachedTopPosition.y, 1 - cachedTopPosition.x),
            VERTICES()[2],
            VERTICES()[3]
        });
        xMesh.RecalculateBounds();
        xMesh.Optimize();

        // Picks which side faces the camera. At 0 degrees that is South and West, at 90 North and
        // East. The strict bounds send exactly 90 to North and exactly 0 to West.
        cachedYDir = Map.Rotation > 270 || Map.Rotation < 90 ? Faces.South : Faces.North;
        cachedXDir = Map.Rotation > 0 && Map.Rotation < 180 ? Faces.East : Faces.West;
    }

    internal Wall(
        ObjectStats stats,
        ObjectDescription desc,
        GameManager manager
    ) : base(stats, desc, manager)
    {
        // One slot per Faces member, all false (visible) at first.
        disabledFaces = new bool[Enum.GetNames(typeof(Faces)).Length];

        xFace = UnityEngine.Object.Instantiate(baseWall);
        xRenderer = xFace.GetComponent<MeshRenderer>();
        xFace.GetComponent<MeshFilter>().mesh = xMesh;
        // Reading renderer.material gives each wall its own material copy, so the texture assigned
        // here is per instance.
        xRenderer.material.mainTexture = Utils.RotateTexture(
            Utils.GetTexture(desc.Textures[0]),
            true
        );
        // The X face is the Y mesh layout turned 90 degrees, so it stands on the east/west edge.
        xFace.transform.Rotate(0, 0, 90);

        yFace = UnityEngine.Object.Instantiate(baseWall);
        yRenderer = yFace.GetComponent<MeshRenderer>();
        yFace.GetComponent<MeshFilter>().mesh = yMesh;
        yRenderer.material.mainTexture = Utils.RotateTexture(
            Utils.GetTexture(desc.Textures[0]),
            true
        );

        topFace = UnityEngine.Object.Instantiate(baseFace);
        yFace.layer = xFace.layer = topFace.layer = 10;

        // Side faces are children of the top face and move with it.
        xFace.transform.parent = yFace.transform.parent = topFace.transform;

        topRenderer = topFace.GetComponent<SpriteRenderer>();
        // Falls back to the side texture when there is no top texture.
        topRenderer.sprite = desc.TopTextures[0] ?? desc.Textures[0]; // fallback

        // Virtual call, so a HalfWall runs its own Update here before its constructor has swapped
        // meshes.
        Update();
    }

    /// <summary>
    /// Changes the rendering state of the
    /// wall
    /// </summary>
    /// <param name="state"></param>
    internal void SetState(bool state)
    {
        // Only the top face is toggled; the side faces are children and go with it.
        topFace.SetActive(state);
    }

    /// <summary>
    /// Disables rendering a given face
    /// </summary>
    /// <param name="face">cannot be top</param>
    internal void DisableFace(Faces face)
    {
        // Takes effect at the next Update, which Map triggers through UpdateWalls.
        disabledFaces[(int)face] = true;
    }

    /// <summary>
    /// Reenables rendering of all faces
    /// </summary>
    internal void EnableFaces()
    {
        for (int i = 0; i < disabledFaces.Length; i++)
            disabledFaces[i] = false;
    }

    /// <summary>
    /// Forcibly updates the wall mesh, should
    /// perform minimal checks for speed
    /// 
    /// This function is slow, so it should not
    /// be called on a per tick basis.
    /// </summary>
    internal virtual void Update()
    {
        GameObjectUtils.Move(
            topFace,
            Position.X - cachedTopPosition.x,
            Position.Y + cachedTopPosition.y,
            0
        );

        if (cachedXDir == Faces.East && !disabledFaces[(int)Faces.East])
        {
            GameObjectUtils.Move(
                xFace,
                topFace.transform.position.x + 1.5f,
                topFace.transform.position.y - 0.5f,
                0
            );
            xFace.SetActive(true);
        }
        else if (cachedXDir == Faces.West && !disabledFaces[(int)Faces.West])
        {
            GameObjectUtils.Move(
                xFace,
                topFace.transform.position.x + 0.5f,
                topFace.transform.position.y - 0.5f,
                0
            );

            xFace.SetActive(true);
        }
        else
            xFace.SetActive(false);

        if (cachedYDir == Faces.North && !disabledFaces[(int)Faces.North])
        {
            GameObjectUtils.Move(
                yFace,
                topFace.transform.position.x - 0.5f,
                topFace.transform.position.y - 0.5f,
                0
            );

            yFace.SetActive(true);
        }
        else if (cachedYDir == Faces.South && !disabledFaces[(int)Faces.South])
        {
            GameObjectUtils.Move(
                yFace,
                topFace.transform.position.x - 0.5f,
                topFace.transform.position.y - 1.5f,
                0
            );

            yFace.SetActive(true);
        }
        else
            yFace.SetActive(false);
    }

    /// <summary>
    /// Called each frame, during non-update
    /// tick based servers.
    /// 
    /// This function should be called before
    /// other occlusion computations are performed,
    /// so it is called first by the GameObject
    /// </summary>
    internal void Tick()
    {
        topRenderer.sortingOrder = CalculateSortingOrder(topFace.transform.position);
        if (xFace.activeSelf)
            xRenderer.sortingOrder =
                CalculateSortingOrder(
                    topFace.transform.position.x + .5f,
                    topFace.transform.position.y - .5f
                );
        if (yFace.activeSelf)
            yRenderer.sortingOrder =
                CalculateSortingOrder(
                    topFace.transform.position.x - .5f,
                    topFace.transform.position.y - .5f
                );
    }

    protected int CalculateSortingOrder(Vector2 pos)
    {
        return CalculateSortingOrder(pos.x, pos.y);
    }

    /// <summary>
    /// Returns 0 when there is no player. The four rotation bands are checked in order with
    /// inclusive bounds, so a boundary angle such as 135 falls to the first band that lists it.
    /// Within a band, 2500 weights the main axis over the 25-weighted other axis. For example, at
    /// rotation 0 with distanceY = 1 and distanceX = 2 the order is 1*2500 - 25*(-2) = 2550.
    /// </summary>
    protected int CalculateSortingOrder(float x, float y)
    {
        Player player = Manager.Map.Player;
        if (player == null)
            return 0;

        float distanceX = player.RenderedPosition.X - 25 - x;
        float distanceY = player.RenderedPosition.Y - 25 - y;

        // Checks if player should be visible above all objects, with the lowest priority being
        // the Y position of the player's middle

        if (Map.Rotation >= 135 && Map.Rotation <= 225)
            return -(int)((distanceY + 1) * 2500 - 25 * (Map.RotationSin > 0 ? -distanceX : distanceX));

        // Checks if player is somewhere in the middle, and therefore we should see the wall, with
        // priority being the Y position of the wall's middle
        if (Map.Rotation >= 45 && Map.Rotation <= 135)
            return -(int)(distanceX * 2500 - 25 * (Map.RotationCos > 0 ? distanceY : -distanceY));

        // Checks if no priority applies, and the wall should be above all other objects, with
        // the priority being the player's middle Y position
        if (Map.Rotation >= 225 && Map.Rotation <= 315)
            return (int)((distanceX - 1) * 2500 - 25 * (Map.RotationCos > 0 ? -distanceY : distanceY));

        // Checks if the player should be visible behind all other objects in the scene, with the
        // highest priority being the Y position of the wall's middle
        return (int)(distanceY * 2500 - 25 * (Map.RotationSin > 0 ? distanceX : -distanceX));
    }

    /// <summary>
    /// Destroys the Unity objects before the entity's own cleanup.
    /// </summary>
    internal void Dispose()
    {
        UnityEngine.Object.Destroy(xRenderer.material.mainTexture);
        UnityEngine.Object.Destroy(xRenderer.material);
        UnityEngine.Object.Destroy(yRenderer.material.mainTexture);
        UnityEngine.Object.Destroy(yRenderer.material);
        UnityEngine.Object.Destroy(topFace);
        UnityEngine.Object.Destroy(xFace);
        UnityEngine.Object.Destroy(yFace);

        base.Dispose();
    }
}
