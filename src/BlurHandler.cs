using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BlurHandler : MonoBehaviour {
    private void OnEnable() {
        Utils.SetUIAlpha(gameObject, 0);
        // A clear tint draws nothing, so the end-of-frame snapshot holds only what lies behind the
        // panel.
        gameObject.GetComponent<RawImage>().color = Color.clear;
        StartCoroutine(GetBackground());
    }

    // Gets a static screenshot to have as the background of our ingame UI elements
    private IEnumerator GetBackground() {
        // ReadPixels reads the back buffer, which is only complete once the frame has been
        // rendered.
        yield return new WaitForEndOfFrame();

        //Background blur
        Rect rect = RectTransformToScreenSpace((RectTransform)transform);
        int width = (int)rect.width;
        int height = (int)rect.height;
        Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);

        texture.ReadPixels(new Rect(rect.x, rect.y, width, height), 0, 0);

        //Scale down the image so we can "afford to blur"
        Scale(texture, width / 5, height / 5, FilterMode.Bilinear);

        texture.Apply();

        Destroy(gameObject.GetComponent<RawImage>().texture);
        gameObject.GetComponent<RawImage>().texture = texture;

        Utils.SetUIAlpha(gameObject, 1f);

        //Make our background a bit darker as we are applying over a black background
        gameObject.GetComponentsInChildren<Image>().First(x => x.gameObject.name.Equals("Darkness")).color = new Color(0, 0, 0, 0.5f);

        //Finally show the background
        gameObject.GetComponent<RawImage>().color = Color.white;
    }

    /// <summary>
    /// Treats position as the rect's centre, so the corner is right only for a centred pivot.
    /// </summary>
    private static Rect RectTransformToScreenSpace(RectTransform transform) {
        var size = Vector2.Scale(transform.rect.size, transform.lossyScale);
        return new Rect((Vector2)transform.position - size * 0.5f, size);
    }

    /// <summary>
    /// Integer sizes truncate. For example, an 800x600 grab blurred at width/5 becomes 160x120.
    /// </summary>
    private static void Scale(Texture2D tex, int width, int height, FilterMode mode = FilterMode.Trilinear) {
        GPUScale(tex, width, height, mode);
        // GPUScale leaves rtt as the active target, so the ReadPixels call after the resize copies
        // the downscaled image back.
        tex.Resize(width, height);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0, false);
        RenderTexture rtt = RenderTexture.active;
        RenderTexture.active = null;
        Destroy(rtt);
    }

    // Yeah, this is kinda expensive but is pretty much the proper way of doing this?
    // Adapted from https://gamedev.stackexchange.com/questions/116552/how-to-scale-down-an-image-by-averaging-the-pixels-using-unity3d
    private static void GPUScale(Texture2D src, int width, int height, FilterMode fmode) {
        src.filterMode = fmode;
        // Uploads the pixels and builds mipmaps, so the filter averages source pixels when drawing
        // smaller.
        src.Apply(true);
        RenderTexture rtt = new RenderTexture(width, height, 32);
        Graphics.SetRenderTarget(rtt);
        // Maps the unit square onto the whole target, so Rect(0,0,1,1) fills it.
        GL.LoadPixelMatrix(0, 1, 1, 0);
        GL.Clear(true, true, new Color(0, 0, 0, 0));
        Graphics.DrawTexture(new Rect(0, 0, 1, 1), src);
    }
}
