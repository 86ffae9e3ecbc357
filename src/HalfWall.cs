/*
 * Renders a wall whose top face sits half as far from its base as a full wall's, by keeping its
 * own x and y side meshes built from half the rotation sine and cosine. Face choice and sorting
 * come from Wall: cachedXDir and cachedYDir are set only by Wall.PreRotation, so that must run on
 * rotation along with this class's PreRotation, as Map.OnCameraRotate does.
 */
using UnityEngine;

internal sealed class HalfWall : Wall
{
    private static Vector3 cachedTopPosition;

    private static readonly Mesh xMesh;
    private static readonly Mesh yMesh;

    static HalfWall()
    {
        cachedTopPosition = new Vector3();

        yMesh = MESH();
        yMesh.MarkDynamic();
        yMesh.Optimize();

        xMesh = MESH();
        xMesh.MarkDynamic();
        xMesh.Optimize();

        PreRotation();
    }

    /// <summary>
    /// Hides Wall.PreRotation rather than overriding it, so each must be called by name. Example at
    /// rotation 0: sin 0 and cos 1 give offset (0, 0.5), so yMesh spans y 0.5 to 1, half a full
    /// wall's height.
    /// </summary>
    internal static new void PreRotation()
    {
        cachedTopPosition.x = Map.RotationSin / 2;
        cachedTopPosition.y = Map.RotationCos / 2;

        yMesh.SetVertices(new Vector3[]
        {
            new Vector2(cachedTopPosition.x, 1 - cachedTopPosition.y),
            new Vector2(1 + cachedTopPosition.x, 1 - cachedTopPosition.y),
            new Vector3(0, 1, 0),
            new Vector3(1, 1, 0)
        });
        yMesh.RecalculateBounds();
        yMesh.Optimize();

        xMesh.SetVertices(new Vector3[]
        {
            new Vector2(-cachedTopPosition.y, 1 - cachedTopPosition.x),
            new Vector2(1 - cachedTopPosition.y, 1 - cachedTopPosition.x),
            new Vector3(0, 1, 0),
            new Vector3(1, 1, 0)
        });
        xMesh.RecalculateBounds();
        xMesh.Optimize();
    }

    internal HalfWall(
        ObjectStats stats,
        ObjectDescription desc,
        GameManager manager
    ) : base(stats, desc, manager)
    {
        // The base constructor has already assigned Wall's full-height meshes and run Update,
        // which dispatches to this override; these lines swap in the half-height meshes.
        xFace.GetComponent<MeshFilter>().mesh = xMesh;
        yFace.GetComponent<MeshFilter>().mesh = yMesh;
    }

    internal override void Update()
    {
        GameObjectUtils.Move(
            topFace,
            Position.X - cachedTopPosition.x,
            Position.Y + cachedTopPosition.y,
            0
        );

        // Only the side facing the camera is drawn, and it stays hidden when
        // Map.RecalculateWallSides marked that side disabled because any wall, full or half,
        // neighbours it.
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
}
