// The example that does the Unity player's part: registers what Resources.Load finds, blank
// placeholder art (sprite sheets, ground tiles, sounds, fonts, materials) and the prefabs that
// GamePrefabs loads, each with just the children and components their callers look up.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Static holder of placeholder art: Register fills Unity's Resources with sprites, tiles,
    /// materials, fonts, sounds and prefabs, and keeps a few assets in fields that Scenes reads
    /// afterwards (star tiles, the shaded-sprite and outline materials, the character background).
    /// </summary>
    internal static class Art
    {
        /// <summary>
        /// Pixels per sprite cell, and also the pixels-per-unit passed to Sprite.Create, so every
        /// cut sprite is exactly one world unit wide and tall.
        /// </summary>
        internal const int CELL = 8;
        /// <summary>
        /// With CELL 8, a 64-pixel sheet holds 8 cells per row and 64 sprites in all.
        /// </summary>
        internal const int SHEET_SIZE = 64;

        /// <summary>
        /// Set at the start of Register; both Runner.Setup and Scenes.Build on every scene load
        /// call Register, and only the first call does any work.
        /// </summary>
        private static bool registered;

        /// <summary>
        /// The first four sprites of the "Stars" sheet as tiles; they are never registered with
        /// Resources, and the Title scene hands them to its StarRandomizer.
        /// </summary>
        internal static readonly List<TileBase> StarTiles = new List<TileBase>();
        internal static Material ShadedSprite;
        internal static Material Outline;
        internal static Sprite Background;

        /// <summary>
        /// Registers everything once per process; later calls do nothing.
        /// </summary>
        internal static void Register()
        {
            // Every later call returns here, so loading a scene a second time does not register
            // the assets again.
            if (registered)
                return;
            registered = true;

            // Each sheet is registered as one array of 64 sprites under "Sprites/<sheet>", which
            // is what Resources.LoadAll<Sprite> hands back in Scenes.
            foreach (string sheet in new[] { "Players", "Walls", "Objects", "Items", "equipmentOutlines", "Projectiles", "Enemies" })
                Resources.Register("Sprites/" + sheet, Sheet(sheet, false));

            // The ground sheet is opaque, and each of its 64 cells becomes a Tile registered as
            // "Tiles/Ground_0" through "Tiles/Ground_63".
            Sprite[] ground = Sheet("Ground", true);
            for (int i = 0; i < ground.Length; i++)
            {
                Tile tile = ScriptableObject.CreateInstance<Tile>();
                tile.sprite = ground[i];
                tile.name = "Ground_" + i;
                Resources.Register("Tiles/Ground_" + i, tile);
            }
            // Cell 0 and cell 1 are both fully coloured, so "Sprites/Blank" and the
            // character-selection background are visible squares.
            Background = ground[1];
            Resources.Register("Sprites/Blank", ground[0]);

            Sprite[] stars = Sheet("Stars", false);
            // Only four star tiles are built; the other 60 star sprites are created but left
            // unused.
            for (int i = 0; i < 4; i++)
            {
                Tile tile = ScriptableObject.CreateInstance<Tile>();
                tile.sprite = stars[i];
                tile.name = "Star_" + i;
                StarTiles.Add(tile);
            }

            // "noLight" is the only material put into Resources; ShadedSprite and Outline are kept
            // in fields and handed to CameraScript and the equipment slots directly.
            Resources.Register("Materials/noLight", new Material(Shader.Find("Sprites/Default")) { name = "noLight" });
            ShadedSprite = new Material(Shader.Find("Universal Render Pipeline/2D/Sprite-Lit-Default")) { name = "ShadedSprite" };
            Outline = new Material(Shader.Find("Sprites/Default")) { name = "Outline" };

            Resources.Register("Fonts/dlxfont", new Font("dlxfont"));
            TMP_FontAsset tmpFont = ScriptableObject.CreateInstance<TMP_FontAsset>();
            tmpFont.name = "dlxfont SDF";
            Resources.Register("Fonts/dlxfont SDF", tmpFont);

            // Sound effects are 4410 mono samples at 44100 Hz, so 0.1 s of silence each; the two
            // music clips below are 44100 stereo samples, so one second each.
            foreach (string sound in new[] { "Fantasy/Special Click 03", "Fantasy/Special Click 13", "Fantasy/Special Click 15",
                "Fantasy/Weapon UI 10", "Fantasy/Bag 15", "PlayerHurt", "LightHurt" })
                Resources.Register("Sounds/Sounds/" + sound, AudioClip.Create(sound, 4410, 1, 44100, false));
            foreach (string music in new[] { "Nexus", "Realm" })
                Resources.Register("Sounds/Music/" + music, AudioClip.Create(music, 44100, 2, 44100, false));

            // Prefabs come last because some of them, such as DamageText, use the Ui helpers and
            // the fonts registered above.
            RegisterPrefabs();
        }

        /// <summary>
        /// 64 sprites cut from one texture in 8x8 cells. Object cells are transparent but for one
        /// opaque pixel (so a random visible colour can be found); ground cells are opaque.
        /// </summary>
        private static Sprite[] Sheet(string name, bool opaque)
        {
            // Point filtering keeps each 8x8 cell sharp when scaled up, with no bleeding between
            // neighbouring cells.
            Texture2D texture = new Texture2D(SHEET_SIZE, SHEET_SIZE) { name = name, filterMode = FilterMode.Point };
            Color[] pixels = new Color[SHEET_SIZE * SHEET_SIZE];
            int perRow = SHEET_SIZE / CELL;
            for (int cell = 0; cell < perRow * perRow; cell++)
            {
                // Cells are numbered row by row from the top while texture rows count from the
                // bottom, so cell 9 gives cx = 1*8 = 8 and cy = (7-1)*8 = 48.
                int cx = cell % perRow * CELL, cy = (perRow - 1 - cell / perRow) * CELL;
                // The hue steps by 1/64 per cell, so every cell of a sheet gets its own colour,
                // running from hue 0 to 63/64.
                Color color = Color.HSVToRGB(cell / 64f, 0.5f, 0.9f);
                for (int y = 0; y < CELL; y++)
                    for (int x = 0; x < CELL; x++)
                        pixels[(cy + y) * SHEET_SIZE + cx + x] = opaque ? color : Color.clear;
                // The centre pixel (cx+4, cy+4) is always painted, which is the one visible pixel
                // of a transparent sheet.
                pixels[(cy + CELL / 2) * SHEET_SIZE + cx + CELL / 2] = color;
            }
            texture.SetPixels(pixels);
            // SetPixels only fills the CPU-side copy; Apply is what uploads it, and it must run
            // before the sprites are used.
            texture.Apply();

            Sprite[] sprites = new Sprite[perRow * perRow];
            for (int cell = 0; cell < sprites.Length; cell++)
            {
                // Same cell-to-rectangle mapping as the painting loop, so sprite i covers exactly
                // the area painted with hue i/64.
                int cx = cell % perRow * CELL, cy = (perRow - 1 - cell / perRow) * CELL;
                // A centred pivot and CELL pixels per unit make each sprite one unit square around
                // its transform position.
                sprites[cell] = Sprite.Create(texture, new UnityEngine.Rect(cx, cy, CELL, CELL), new Vector2(0.5f, 0.5f), CELL);
                sprites[cell].name = name + "_" + cell;
            }
            return sprites;
        }

        private static void RegisterPrefabs()
        {
            // Every particle prefab is a bare object with a ParticleSystem, registered under
            // "Prefabs/<name>".
            foreach (string particle in new[] { "HitParticle", "PlayerSpawnParticle", "MagicParticle", "ProjectileDeathParticle", "PortalParticle", "ReaperParticle" })
            {
                GameObject go = new GameObject(particle);
                go.AddComponent<ParticleSystem>();
                Resources.Register("Prefabs/" + particle, go);
            }

            // Health bar over characters: HpBar reads the outline image and its child "HpInside".
            Image outline = Ui.Image("HpOutline", null, 0, 0, 1.2f, 0.2f, Color.black, false);
            // The inner bar is a little smaller than the outline (1.15 by 0.15 against 1.2 by
            // 0.2), so a black border shows around the green.
            Ui.Image("HpInside", outline.transform, 0, 0, 1.15f, 0.15f, Color.green, false);
            // The outline's object is registered, so the "HpInside" child comes along with it as
            // part of the prefab.
            Resources.Register("Prefabs/HpOutline", outline.gameObject);

            // Option lines: a label Text, and a Button whose Image is tinted and whose child Text
            // "OptionLineValue" shows the value.
            Text line = Ui.Text("OptionLine", null, 0, 0, 300, 30, "Option", 14, TextAnchor.MiddleLeft);
            // The button sits at x 300, just right of the 300-wide label, and is parented to it so
            // the two move as one line.
            Button lineButton = Ui.Button("OptionLineButton", line.transform, 300, 0, 160, 30, null);
            // Named "OptionLineValue" because callers look the value text up by that name under
            // the button.
            Ui.Text("OptionLineValue", lineButton.transform, 0, 0, 160, 30, "Disabled");
            Resources.Register("Prefabs/OptionLine", line.gameObject);

            Text slider = Ui.Text("OptionSlider", null, 0, 0, 300, 30, "Volume", 14, TextAnchor.MiddleLeft);
            // The slider is a child of the label text; "OptionSliderValue" is the name callers
            // search for.
            Ui.Slider("OptionSliderValue", slider.transform, 300, 0, 160);
            Resources.Register("Prefabs/OptionSlider", slider.gameObject);

            Resources.Register("Prefabs/DamageText", Ui.Tmp("DamageText", null, 0, 0, 2, 0.5f, "-0").gameObject);
            Resources.Register("Prefabs/GameEntityNameText", Ui.Tmp("GameEntityNameText", null, 0, 0, 3, 0.5f, "Name").gameObject);

            // A one-by-one world-space canvas, so UI placed on it lives in world units above an
            // entity instead of on the screen.
            RectTransform entityCanvas = Ui.Rect("GameEntityCanvas", null, 0, 0, 1, 1);
            entityCanvas.gameObject.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            Resources.Register("Prefabs/GameEntityCanvas", entityCanvas.gameObject);

            Resources.Register("Prefabs/ItemBackground", Ui.Image("ItemBackground", null, 0, 0, 100, 100, Color.white).gameObject);
            Resources.Register("Prefabs/BaseItem", Ui.Image("BaseItem", null, 0, 0, 1, 1, Color.white, false).gameObject);
        }
    }
}
