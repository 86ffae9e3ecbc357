using UnityEngine;

/// <summary>
/// World position in tiles. A value type, so a copy can be changed without touching the original.
/// </summary>
internal struct Position
{
    internal float X;
    internal float Y;

    internal Position(float X, float Y)
    {
        this.X = X;
        this.Y = Y;
    }

    /// <summary>
    /// Wire order is X then Y, each a float, the same order Write uses.
    /// </summary>
    internal static Position Read(NReader rdr) => new Position(rdr.ReadSingle(), rdr.ReadSingle());

    internal void Write(NWriter wtr)
    {
        wtr.Write(X);
        wtr.Write(Y);
    }

    /// <summary>
    /// The tile that holds this position: (2.7,-0.2) gives (2,-1).
    /// </summary>
    internal IntPosition ToIntFloor() => new IntPosition((int)System.Math.Floor(X), (int)System.Math.Floor(Y));

    public static Position operator +(Position a, Position b) => new Position(a.X + b.X, a.Y + b.Y);

    public static explicit operator IntPosition(Position v) => new IntPosition((int)v.X, (int)v.Y);
    public static implicit operator Vector2(Position v) => new Vector2(v.X, v.Y);
    public static implicit operator Vector3(Position v) => new Vector3(v.X, v.Y);

    public override string ToString() => $"({X}, {Y})";
}
