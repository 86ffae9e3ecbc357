using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>
/// Helpers used all over the client: parsing, hashing, distances, UI animation and sprite work.
/// The Animate and Change methods take one step a frame and are called each frame until they
/// reach their target, which they then hold exactly, so loops that wait on them end.
/// </summary>
internal static class Utils
{
    private static readonly Dictionary<Sprite, Sprite> sinkingSprites = new Dictionary<Sprite, Sprite>();

    internal static bool IsNullOrWhiteSpace(this string value) => string.IsNullOrWhiteSpace(value);

    /// <summary>
    /// Digits only, with an optional leading minus: "-42" gives -42.
    /// </summary>
    internal static int IntParseFast(string value)
    {
        int result = 0;
        bool negative = value.StartsWith("-");
        for (int i = negative ? 1 : 0; i < value.Length; i++)
            result = result * 10 + (value[i] - '0');
        return negative ? -result : result;
    }

    internal static byte ByteParseFast(string value) => (byte)IntParseFast(value);

    internal static ushort UShortParseFast(this string value) => (ushort)IntParseFast(value);

    /// <summary>
    /// SHA-256 of the text followed by the salt, as lower-case hex.
    /// </summary>
    internal static string GetHashSha256(string text, string salt)
    {
        using (SHA256 sha = SHA256.Create())
            return Convert.ToHexString(sha.ComputeHash(Encoding.UTF8.GetBytes(text + salt))).ToLowerInvariant();
    }

    /// <summary>
    /// Two hex digits a byte: "0aff" gives { 0x0A, 0xFF }.
    /// </summary>
    internal static byte[] StringToByteArray(string hex) => Convert.FromHexString(hex);

    internal static float DistSqr(float x1, float y1, float x2, float y2) => (x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2);

    internal static float DistSqr(SimpleEntity entity, float x, float y) => DistSqr(entity.Position.X, entity.Position.Y, x, y);

    internal static Color GetUIColor(GameObject obj) => obj.GetComponent<Graphic>().color;

    internal static Color GetUIColor(Component component) => GetUIColor(component.gameObject);

    /// <summary>
    /// Sets the alpha of the object's graphics and of all its children's.
    /// </summary>
    internal static void SetUIAlpha(GameObject obj, float alpha)
    {
        foreach (Graphic graphic in obj.GetComponentsInChildren<Graphic>(true))
            graphic.color = WithAlpha(graphic.color, alpha);
    }

    /// <summary>
    /// Moves the alpha by speed a second, kept between 0 and 1; with children, their graphics too,
    /// but for those tagged FixedAlpha.
    /// </summary>
    internal static void ChangeUIAlpha(this GameObject obj, float speed, bool children = false)
    {
        IEnumerable<Graphic> graphics = children ? obj.GetComponentsInChildren<Graphic>(true).Where(graphic => !graphic.CompareTag("FixedAlpha")) : obj.GetComponents<Graphic>();
        foreach (Graphic graphic in graphics)
            graphic.color = WithAlpha(graphic.color, graphic.color.a + speed * Time.deltaTime);
    }

    internal static void ChangeUIAlpha(this Component component, float speed, bool children = false) =>
        ChangeUIAlpha(component.gameObject, speed, children);

    /// <summary>
    /// Like ChangeUIAlpha with children, and tilemaps fade as well.
    /// </summary>
    internal static void ChangeChildrenUIAlpha(this GameObject obj, float speed)
    {
        ChangeUIAlpha(obj, speed, true);
        foreach (Tilemap tilemap in obj.GetComponentsInChildren<Tilemap>(true))
            tilemap.color = WithAlpha(tilemap.color, tilemap.color.a + speed * Time.deltaTime);
    }

    private static Color WithAlpha(Color color, float alpha)
    {
        color.a = Mathf.Clamp01(alpha);
        return color;
    }

    /// <summary>
    /// Takes one step of the local position toward the target; z stays.
    /// </summary>
    internal static void AnimateMoveLocal(this GameObject obj, Vector2 target, float speed = 7.5f)
    {
        Vector3 position = obj.transform.localPosition;
        Vector2 next = Step(position, target, speed);
        obj.transform.localPosition = new Vector3(next.x, next.y, position.z);
    }

    internal static void AnimateMoveLocal(this Component component, Vector2 target, float speed = 7.5f) =>
        AnimateMoveLocal(component.gameObject, target, speed);

    internal static void AnimateSizeDelta(this GameObject obj, Vector2 target, float speed = 7.5f)
    {
        RectTransform rect = (RectTransform)obj.transform;
        rect.sizeDelta = Step(rect.sizeDelta, target, speed);
    }

    internal static void AnimateSizeDelta(this Component component, Vector2 target, float speed = 7.5f) =>
        AnimateSizeDelta(component.gameObject, target, speed);

    internal static void AnimateScale(GameObject obj, Vector3 target, float speed = 7.5f)
    {
        Vector3 scale = obj.transform.localScale;
        Vector3 next = Vector3.Lerp(scale, target, Mathf.Min(1, speed * Time.deltaTime));
        obj.transform.localScale = (next - target).sqrMagnitude < 0.0001f ? target : next;
    }

    private static Vector2 Step(Vector2 from, Vector2 target, float speed)
    {
        Vector2 next = Vector2.Lerp(from, target, Mathf.Min(1, speed * Time.deltaTime));
        return (next - target).sqrMagnitude < 0.01f ? target : next;
    }

    /// <summary>
    /// The upper part of the sprite, for objects standing in liquid. A sprite that is already
    /// sinking is given back as it is.
    /// </summary>
    internal static Sprite GetSinkingSprite(Sprite sprite)
    {
        if (sprite == null || sinkingSprites.ContainsValue(sprite))
            return sprite;
        if (!sinkingSprites.TryGetValue(sprite, out Sprite sinking))
        {
            Rect rect = sprite.rect;
            float cut = Mathf.Floor(rect.height * 0.4f);
            sinking = Sprite.Create(sprite.texture, new Rect(rect.x, rect.y + cut, rect.width, rect.height - cut),
                new Vector2(0.5f, 0), sprite.pixelsPerUnit);
            sinkingSprites.Add(sprite, sinking);
        }
        return sinking;
    }

    /// <summary>
    /// A texture holding only the sprite's pixels.
    /// </summary>
    internal static Texture2D GetTexture(Sprite sprite)
    {
        Rect rect = sprite.rect;
        Texture2D texture = new Texture2D((int)rect.width, (int)rect.height) { filterMode = FilterMode.Point };
        texture.SetPixels(sprite.texture.GetPixels((int)rect.x, (int)rect.y, (int)rect.width, (int)rect.height));
        texture.Apply();
        return texture;
    }

    /// <summary>
    /// The texture turned a quarter, clockwise or against.
    /// </summary>
    internal static Texture2D RotateTexture(Texture2D texture, bool clockwise)
    {
        int width = texture.width, height = texture.height;
        Color[] source = texture.GetPixels();
        Color[] rotated = new Color[source.Length];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                int index = clockwise ? (width - 1 - x) * height + y : x * height + (height - 1 - y);
                rotated[index] = source[y * width + x];
            }
        }
        Texture2D result = new Texture2D(height, width) { filterMode = texture.filterMode };
        result.SetPixels(rotated);
        result.Apply();
        return result;
    }

    /// <summary>
    /// The colour of a random visible pixel of the sprite; white when none is visible.
    /// </summary>
    internal static Color GetRandomColor(Sprite sprite, System.Random random)
    {
        Rect rect = sprite.rect;
        Color[] visible = sprite.texture.GetPixels((int)rect.x, (int)rect.y, (int)rect.width, (int)rect.height)
            .Where(color => color.a > 0).ToArray();
        return visible.Length == 0 ? Color.white : visible[random.Next(visible.Length)];
    }
}
