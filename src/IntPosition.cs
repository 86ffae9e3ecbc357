/*
 * Mutable integer 2D point with value equality, arithmetic operators and implicit conversions to
 * Unity vectors and Position. Its hash is computed lazily and cached, and each coordinate setter
 * clears the cache so the next GetHashCode recomputes it. Read and Write carry it as two 32-bit
 * integers, X then Y.
 */
using System;
using UnityEngine;

internal class IntPosition : IEquatable<IntPosition>
{
    private int x;
    private int y;
    internal int X
    {
        get { return x; }
        set
        {
            x = value;
            hash = null;
        }
    }
    internal int Y
    {
        get { return y; }
        set
        {
            y = value;
            hash = null;
        }
    }
    /// <summary>
    /// Null means the hash has not been computed since the last coordinate change.
    /// </summary>
    private int? hash;

    internal IntPosition(int X, int Y)
    {
        this.X = X;
        this.Y = Y;
    }

    internal IntPosition(NReader rdr)
    {
        // Reads X before Y, the same order Write emits them; NWriter writes each as big-endian.
        X = rdr.ReadInt32();
        Y = rdr.ReadInt32();
    }

    internal void Write(NWriter wtr)
    {
        wtr.Write(X);
        wtr.Write(Y);
    }

    public double DistSqr(IntPosition otherPos)
    {
        return Utils.DistSqr(X, Y, otherPos.X, otherPos.Y);
    }

    public bool Equals(IntPosition other)
    {
        return this == other;
    }

    public override bool Equals(object obj)
    {
        // The exact-type check means an instance of a derived type never compares equal through
        // this overload, even with the same coordinates.
        if (obj == null || obj.GetType() != GetType()) return false;
        return Equals((IntPosition) obj);
    }

    public static bool operator ==(IntPosition a, IntPosition b)
    {
        // Two nulls are equal; one null and one instance are not.
        if (a is null || b is null)
            return a is null && b is null;
        return (a.x == b.x) && (a.y == b.y);
    }

    public static bool operator !=(IntPosition a, IntPosition b)
    {
        return !(a == b);
    }

    public static implicit operator Vector3(IntPosition v)
    {
        return new Vector3(v.X, v.Y);
    }
    public static implicit operator Vector2(IntPosition v)
    {
        return new Vector2(v.X, v.Y);
    }
    public static implicit operator Vector3Int(IntPosition v)
    {
        return new Vector3Int(v.X, v.Y, 0);
    }

    public static implicit operator Vector2Int(IntPosition v)
    {
        return new Vector2Int(v.X, v.Y);
    }
    public static implicit operator Position(IntPosition v)
    {
        return new Position(v.X, v.Y);
    }

    public static IntPosition operator +(IntPosition a, IntPosition b)
    {
        return new IntPosition(a.X + b.X, a.Y + b.Y);
    }

    public static IntPosition operator +(IntPosition a, int b)
    {
        return new IntPosition(a.X + b, a.Y + b);
    }

    public static IntPosition operator -(IntPosition a, IntPosition b)
    {
        return new IntPosition(a.X - b.X, a.Y - b.Y);
    }

    public static IntPosition operator -(IntPosition a, int b)
    {
        return new IntPosition(a.X - b, a.Y - b);
    }
    
    public static IntPosition operator *(IntPosition a, IntPosition b)
    {
        return new IntPosition(a.X * b.X, a.Y * b.Y);
    }

    public static IntPosition operator *(IntPosition a, int b)
    {
        return new IntPosition(a.X * b, a.Y * b);
    }

    public static IntPosition operator /(IntPosition a, IntPosition b)
    {
        // Integer division truncates toward zero, e.g. (-3, 7) / (2, 2) gives (-1, 3); a zero
        // component throws DivideByZeroException.
        return new IntPosition(a.X / b.X, a.Y / b.Y);
    }

    public static IntPosition operator /(IntPosition a, int b)
    {
        return new IntPosition(a.X / b, a.Y / b);
    }

    internal static int GetHashCode(int x, int y)
    {
        // Multiplies by large odd constants, then xor-shifts to spread the bits; overflow wraps in
        // the default unchecked context.
        int h = x * 374761393 + y * 668265263;
        h = (h ^ (h >> 13)) * 1274126177;
        return h ^ (h >> 16);
    }

    private int CacheHash()
    {
        return (hash = GetHashCode(X, Y)).Value;
    }

    /// <summary>
    /// Because X and Y can change, an instance must not be mutated while it is a key in a
    /// dictionary or set, or lookups will search the old hash bucket.
    /// </summary>
    public override int GetHashCode()
    {
        if (hash != null) return hash.Value;
        return CacheHash();
    }
}
