/*
 * Runs the screen shown while changing worlds, in two stages. Load picks music, takes input focus
 * and shows an opaque black layer under a transparent white one while the world name slides in.
 * StartAnimation then fades the white layer in, collapses it vertically and then horizontally,
 * hides the screen, starts the player's Appear coroutine and gives focus back to Map.
 * DoneAnimating becomes true only at the end of that sequence. Start stores this instance
 * statically, so the static methods need it to have run.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public sealed class LoadingHandler : MonoBehaviour {
    static LoadingHandler self;
    static Image blackBg;
    static Image whiteBG;
    static Text text;

    void Start() {
        self = this;
        blackBg = self.GetComponent<Image>();
        whiteBG = GameObject.Find("whiteBG").GetComponent<Image>();
        text = self.GetComponentInChildren<Text>();
    }

    IEnumerator AnimateText() {
        text.gameObject.SetActive(true);
        text.gameObject.MoveLocal(0, -200, 0);
        text.ChangeUIAlpha(-1000000f, false);
        // The slide ends only when the rounded local y reaches 0, so AnimateMoveLocal must bring
        // the text to the origin.
        while (Mathf.Round(text.transform.localPosition.y) != 0) {
            yield return new WaitForEndOfFrame();
            text.AnimateMoveLocal(Vector2.zero);
            text.ChangeUIAlpha(7.5f, true);
        }
    }

    internal static void Load(string worldName, GameManager manager) {
        switch (worldName) {
            // Both branches enable the silver display; only the music track differs.
            case "Nexus":
                AudioHandler.SetMusic("Nexus");
                manager.SilverDisplay.Enabled = true;
                break;
            default:
                AudioHandler.SetMusic("Realm");
                manager.SilverDisplay.Enabled = true;
                break;
        }

        DiscordController.GetInstance.OnWorldConnect(worldName);
        InputHandler.Focus = typeof(LoadingHandler);
        self.gameObject.SetActive(true);
        blackBg.ChangeUIAlpha(1000000f, false);
        whiteBG.ChangeUIAlpha(-1000000f, false);
        whiteBG.SetScale(1, 1, 0);
        text.text = worldName;
        self.StartCoroutine(self.AnimateText());
    }

    IEnumerator Animate(Player player) {
        // The loop needs the alpha to land on exactly 1 to stop.
        while (whiteBG.color.a != 1) {
            yield return new WaitForEndOfFrame();
            whiteBG.ChangeUIAlpha(3.75f, false);
        }

        blackBg.color = Color.clear;
        text.gameObject.SetActive(false);

        AudioHandler.PlayPitchedSound("Fantasy/Special Click 13", 1.25f);
        while (whiteBG.transform.localScale.y > 0.005f) {
            yield return new WaitForEndOfFrame();

            // Mathf.Max keeps the scale at 0.005 at the lowest, which is the value that ends the
            // loop.
            whiteBG.SetScale(1, Mathf.Max(whiteBG.transform.localScale.y - GetTransitionSpeed(whiteBG.transform.localScale.y), 0.005f), 0);
        }

        // Pauses briefly between the vertical and horizontal collapses.
        yield return new WaitForSeconds(0.25f);

        AudioHandler.PlayPitchedSound("Fantasy/Special Click 13", 0.75f);
        while (whiteBG.transform.localScale.x > 0.005f) {
            yield return new WaitForEndOfFrame();

            whiteBG.SetScale(Mathf.Max(whiteBG.transform.localScale.x - GetTransitionSpeed(whiteBG.transform.localScale.x), 0.005f), whiteBG.transform.localScale.y, 0);
        }

        self.gameObject.SetActive(false);
        player.CourotineLoader.StartCoroutine(player.Appear());
        InputHandler.Focus = typeof(Map);
    }

    float GetTransitionSpeed(float currentScale) {
        // The step is 0.75 * scale^-5 * deltaTime, clamped to 0.01..0.15, so it speeds up as the
        // layer shrinks. At scale 0.5 with a frame time of 0.016 the raw step is 0.384, which
        // clamps to 0.15.
        return Mathf.Clamp(Mathf.Pow(currentScale, -5f) * 0.75f * Time.deltaTime, 0.01f, 0.15f);
    }

    internal static void StartAnimation(Player player) {
        self.StartCoroutine(self.Animate(player));
    }

    internal static bool DoneAnimating() {
        return !self.gameObject.activeSelf;
    }
}
