// The example that does the Unity player's part: the three scenes built in code, with just the
// objects the scripts find by name or get by component, their inspector fields, and the buttons
// wired to the public methods the scene calls. Objects are made in the order Unity runs their Start.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds each scene in code: Runner.Setup installs Build as SceneManager's builder, and each
    /// private method makes the objects, assigns the fields scripts read, and wires buttons to
    /// handler methods.
    /// </summary>
    internal static class Scenes
    {
        /// <summary>
        /// Program checks a start-up scene against these names, and Build handles exactly these
        /// three.
        /// </summary>
        internal static readonly string[] Names = { "Title", "GameWorld", "Editor" };

        /// <summary>
        /// Creates the objects of a scene; SceneManager calls it (as its SceneBuilder) on each load.
        /// </summary>
        internal static void Build(string name)
        {
            // Register does its work only once, so calling it here is cheap and lets Build work
            // even if Runner.Setup has not run.
            Art.Register();
            switch (name)
            {
                case "Title":
                    Title();
                    break;
                case "GameWorld":
                    GameWorld();
                    break;
                case "Editor":
                    MapEditor();
                    break;
                default:
                    // An unknown name only logs an error, and the scene is left empty.
                    Debug.LogError($"The host has no scene named '{name}'");
                    break;
            }
        }

        /// <summary>
        /// Made first in every scene, before any scene-specific script: colours, music on a looping
        /// AudioSource, and the EventSystem that UI clicks need.
        /// </summary>
        private static void Common()
        {
            new GameObject("GameColors").AddComponent<GameColors>();
            GameObject audio = new GameObject("AudioHandler");
            audio.AddComponent<AudioSource>().loop = true;
            audio.AddComponent<AudioHandler>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
        }

        private static Camera MakeCamera(string name, float size, bool main)
        {
            GameObject go = Ui.Node(name, null);
            // At z = -1 the camera sits in front of sprites at z = 0; orthographicSize is half the
            // visible height, so a size of 10 shows 20 world units top to bottom.
            go.transform.position = new Vector3(0, 0, -1);
            if (main)
                go.tag = "MainCamera";
            Camera camera = go.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = size;
            return camera;
        }

        private static Tilemap MakeTilemap(string name, Transform parent)
        {
            return Ui.Node(name, parent).AddComponent<Tilemap>();
        }

        private static void Title()
        {
            Common();
            MakeCamera("Main Camera", 10, true);
            // Made before the canvases because every handler and button below is given this
            // controller.
            TitleScreenController controller = new GameObject("TitleScreen").AddComponent<TitleScreenController>();

            GameObject grid = Ui.Node("StarGrid", null);
            grid.AddComponent<Grid>();
            controller.Stars = MakeTilemap("Stars", grid.transform);
            // The star tilemap gets the four star tiles from Art.Register to spread about.
            controller.Stars.gameObject.AddComponent<StarRandomizer>().Tile = Art.StarTiles.ToArray();

            // Logged out: the title, Play (log in, or the login screen) and Register.
            controller.LoggedOutCanvas = Ui.Canvas("LoggedOutCanvas");
            Transform panel = Ui.Movable(Ui.Rect("LoggedOutPanel", controller.LoggedOutCanvas.transform, 0, 0, 600, 400));
            Text title = Ui.Text("TitleText", panel, 0, 150, 600, 60, "Gilgor's Realm", 40);
            // HeaderColor animates the title text at speed 0.5.
            title.gameObject.AddComponent<HeaderColor>().Speed = 0.5f;
            Ui.Button("PlayButton", panel, 0, 20, 200, 50, "Play", controller.OnPlay);
            // The lambda reads controller.RegisterCanvas when it is clicked, so it works even
            // though that canvas is only created further down.
            Ui.Button("RegisterButton", panel, 0, -50, 200, 50, "Register", () => controller.SwipeRightTo(controller.RegisterCanvas));

            controller.LoginCanvas = Ui.Canvas("LoginCanvas");
            // LoginHandler sits on the panel itself, and its fields are assigned directly, as they
            // would be in the inspector.
            LoginHandler login = Ui.Movable(Ui.Image("LoginPanel", controller.LoginCanvas.transform, 0, 0, 500, 320, Ui.Panel, false)).gameObject.AddComponent<LoginHandler>();
            login.Controller = controller;
            Ui.Text("LoginTitle", login.transform, 0, 130, 400, 40, "Log in", 24);
            login.UsernameField = Ui.Field("LoginUsername", login.transform, 0, 75, 300, 30);
            login.PasswordField = Ui.Field("LoginPassword", login.transform, 0, 30, 300, 30, true);
            login.RememberToggle = Ui.Toggle("RememberToggle", login.transform, -140, -10, "Remember me", true);
            login.ErrorText = Ui.Text("LoginError", login.transform, 0, -50, 460, 30, string.Empty);
            login.ErrorText.color = Color.red;
            Ui.Button("LoginButton", login.transform, -80, -110, 140, 40, "Log in", login.OnLoginRequest);
            // Back returns to the logged-out canvas with a leftward swipe, while Register above
            // swipes right.
            Ui.Button("LoginBack", login.transform, 80, -110, 140, 40, "Back", () => controller.SwipeLeftTo(controller.LoggedOutCanvas));

            controller.RegisterCanvas = Ui.Canvas("RegisterCanvas");
            RegisterHandler register = Ui.Movable(Ui.Image("RegisterPanel", controller.RegisterCanvas.transform, 0, 0, 500, 320, Ui.Panel, false)).gameObject.AddComponent<RegisterHandler>();
            register.Controller = controller;
            Ui.Text("RegisterTitle", register.transform, 0, 130, 400, 40, "Register", 24);
            register.UsernameField = Ui.Field("RegisterUsername", register.transform, 0, 75, 300, 30);
            register.PasswordField = Ui.Field("RegisterPassword", register.transform, 0, 30, 300, 30, true);
            register.ErrorText = Ui.Text("RegisterError", register.transform, 0, -30, 460, 30, string.Empty);
            register.ErrorText.color = Color.red;
            Ui.Button("RegisterSubmit", register.transform, -80, -110, 140, 40, "Register", register.OnRegisterRequest);
            Ui.Button("RegisterBack", register.transform, 80, -110, 140, 40, "Back", () => controller.SwipeLeftTo(controller.LoggedOutCanvas));

            // Character list: CharacterSelectionHandler sits on the canvas, which LoginHandler reads.
            controller.CharacterSelectCanvas = Ui.Canvas("CharacterSelectCanvas");
            GameObject selectCanvas = controller.CharacterSelectCanvas.gameObject;
            // The canvas gets an Image that is clear and not a raycast target, so it neither shows
            // nor catches clicks.
            selectCanvas.AddComponent<Image>().color = Color.clear;
            selectCanvas.GetComponent<Image>().raycastTarget = false;
            CharacterSelectionHandler select = selectCanvas.AddComponent<CharacterSelectionHandler>();
            select.Controller = controller;
            // Cell 1 of the ground sheet, set by Art.Register.
            select.CharacterBackground = Art.Background;
            panel = Ui.Movable(Ui.Rect("SelectPanel", selectCanvas.transform, 0, 0, 600, 900));
            select.Header = Ui.Text("Header", panel, 0, 400, 600, 40, "$USER's Characters", 24);
            select.SelectionsMask = Ui.Rect("SelectionsMask", panel, 0, 80, 520, 600).gameObject.AddComponent<RectMask2D>();
            // A button's transform is a RectTransform, which is what the handler's field holds.
            select.BuyCharacterSlotButton = (RectTransform)Ui.Button("BuyCharacterSlotButton", panel, 0, -250, 500, 44, "Buy Character Slot", select.OnSlotPurchase).transform;
            select.ErrorText = Ui.Text("SelectError", panel, 0, -330, 500, 30, string.Empty);
            select.ErrorText.color = Color.red;
            Ui.Button("LogoutButton", panel, -130, -390, 200, 40, "Log out", controller.Logout);
            Ui.Button("EditorButton", panel, 130, -390, 200, 40, "Editor", select.OnEditor);

            controller.CharacterCreationCanvas = Ui.Canvas("CharacterCreationCanvas");
            // Both the controller and the selection handler hold the same creation canvas.
            select.CharacterCreationCanvas = controller.CharacterCreationCanvas;
            CreationHandler creation = controller.CharacterCreationCanvas.gameObject.AddComponent<CreationHandler>();
            panel = Ui.Movable(Ui.Rect("CreationPanel", creation.transform, 0, 0, 900, 500));
            Ui.Text("CreationTitle", panel, 0, 220, 600, 40, "Choose a class", 24);
            string[] classes = { "Wizard", "Warrior", "Hunter", "Deceiver" };
            for (int i = 0; i < classes.Length; i++)
            {
                // A copy for each pass, so every lambda keeps its own name, such as
                // "WizardButton", and not the loop's last value.
                string buttonName = classes[i] + "Button";
                // x = -330 + i*220 lays the four class buttons out at -330, -110, 110 and 330.
                Button button = Ui.Button(buttonName, panel, -330 + i * 220, 0, 150, 150, null, () => creation.ButtonClicked(buttonName));
                Image icon = Ui.Image("Icon", button.transform, 0, 14.31f, 64, 64, Color.white, false);
                // Sprites 0, 14, 28 and 42 of the 64-sprite "Players" sheet, one for each class.
                icon.sprite = Resources.LoadAll<Sprite>("Sprites/Players")[i * 14];
                Ui.Text("ClassText", button.transform, 0, -40, 150, 30, classes[i]);
            }
            creation.classDescription = Ui.Text("ClassDescription", panel, 0, 30, 380, 60, string.Empty, 12);
            creation.equipmentBackground = Ui.Image("EquipmentBackground", panel, 0, -30, 300, 50, Ui.Panel, false);
            creation.equipmentBackground.type = Image.Type.Sliced;
            // Four groups of equipment icons; every icon in a group shares one spot, at x -90,
            // -30, 30 and 90.
            string[][] slots = { new[] { "Bow", "Staff", "Dagger", "Sword", "Katana", "Wand" }, new[] { "Robe", "Leather", "Armor" }, new[] { "Ring" }, new[] { "Artifact" } };
            for (int i = 0; i < slots.Length; i++)
                foreach (string slot in slots[i])
                    Ui.Image(slot, creation.equipmentBackground.transform, -90 + i * 60, 0, 40, 40, Color.white, false);
            creation.closeSelectionButton = Ui.Button("CloseSelection", panel, 0, 0, 30, 30, "X", creation.OnSelectionExit);
            // Both buttons start at the panel's centre and are hidden just below.
            creation.createCharacterButton = Ui.Button("Create", panel, 0, 0, 160, 40, "Create", creation.OnCreateClicked);
            creation.closeWindowButton = Ui.Button("CloseWindow", panel, 420, 220, 40, 40, "X", () =>
            {
                creation.OnCloseWindow();
                controller.SwipeLeftTo(controller.CharacterSelectCanvas);
            });
            // The description and the equipment background start fully transparent.
            foreach (Graphic hidden in new Graphic[] { creation.classDescription, creation.equipmentBackground })
                Utils.SetUIAlpha(hidden.gameObject, 0);
            foreach (Button hidden in new[] { creation.closeSelectionButton, creation.createCharacterButton })
            {
                Utils.SetUIAlpha(hidden.gameObject, 0);
                // Invisible buttons must not take clicks either, so their Images stop being
                // raycast targets.
                hidden.GetComponent<Image>().raycastTarget = false;
            }

            controller.BlankCanvas = Ui.Canvas("BlankCanvas");
            // An empty canvas with a panel that the controller keeps as BlankCanvas.
            Ui.Movable(Ui.Rect("BlankPanel", controller.BlankCanvas.transform, 0, 0, 100, 100));
        }

        private static void GameWorld()
        {
            // Objects are made in this order so that, per the note below, lights and the loading
            // screen exist before CameraScript.
            Common();

            // Lights and the loading screen start before CameraScript, which uses both.
            GameObject globalLight = Ui.Node("GlobalLight", null);
            Light2D global = globalLight.AddComponent<Light2D>();
            global.lightType = Light2D.LightType.Global;
            // The global light is dimmed to 0.75; the point light with radius 3 goes to
            // LightContainer as its BasePointLight.
            global.intensity = 0.75f;
            Light2D point = Ui.Node("BasePointLight", globalLight.transform).AddComponent<Light2D>();
            point.lightType = Light2D.LightType.Point;
            point.pointLightOuterRadius = 3;
            globalLight.AddComponent<LightContainer>().BasePointLight = point;
            new GameObject("Particles").AddComponent<ParticleHandler>();
            new GameObject("FPS").AddComponent<FPS>();

            Transform hud = Ui.Canvas("HUD").transform;
            // The sidebar hands back its inventory exit button, which is wired at the end, once
            // CameraScript exists.
            Button inventoryExit = Sidebar(hud);
            Chat(hud);
            Popups(hud);
            Options(hud);

            // The loading screen is added to the HUD after the other panels, so it is drawn above
            // them; it is sized to the screen as it is at build time.
            Image loading = Ui.Image("LoadingScreen", hud, 0, 0, Screen.width, Screen.height, Color.black, false);
            Ui.Image("whiteBG", loading.transform, 0, 0, Screen.width, Screen.height, Color.white, false);
            Ui.Text("LoadingText", loading.transform, 0, 0, 800, 80, "Loading", 40);
            loading.gameObject.AddComponent<LoadingHandler>();

            // FailureHandler finds the error canvas, active, when the connection starts.
            Canvas error = Ui.Canvas("ErrorCanvas", 10);
            // The ErrorText child is left empty here.
            Image errorPanel = Ui.Image("ErrorPanel", error.transform, 0, 0, 600, 250, Ui.Panel);
            Ui.Text("ErrorTitle", errorPanel.transform, 0, 90, 560, 40, "An Error Has Occurred...", 24).color = Color.red;
            Ui.Text("ErrorText", errorPanel.transform, 0, 10, 560, 100, string.Empty);
            // Close only deactivates the error canvas; it does not destroy it.
            Ui.Button("ErrorClose", errorPanel.transform, 0, -90, 140, 40, "Close", () => error.gameObject.SetActive(false));

            GameObject grid = Ui.Node("Grid", null);
            grid.AddComponent<Grid>();
            // The world tilemap sits under a Grid; the minimap tilemap is a separate top-level
            // object on layer 9.
            MakeTilemap("Tilemap", grid.transform);
            MakeTilemap("MinimapTilemap", null).gameObject.layer = 9;
            // An empty top-level object named "EntityPool".
            Ui.Node("EntityPool", null);

            Camera minimap = MakeCamera("MinimapCamera", 20, false);
            // The minimap camera, size 20, is made first and stays untagged; the main camera, size
            // 8, carries the tag and CameraScript.
            Camera main = MakeCamera("Main Camera", 8, true);
            CameraScript script = main.gameObject.AddComponent<CameraScript>();
            script.ShadedSpriteMat = Art.ShadedSprite;
            script.MinimapCamera = minimap;
            // CameraScript exists only now, so the exit button returned by Sidebar gets its
            // listener here.
            inventoryExit.onClick.AddListener(script.OnInventoryExit);
        }

        /// <summary>
        /// Silver, HP/MP/level bars, stats, equipment with its portal/container/NPC prompt, inventory.
        /// </summary>
        private static Button Sidebar(Transform hud)
        {
            // The sidebar holder is drawn at a third of its size.
            RectTransform holder = Ui.Rect("SidebarHolder", hud, 770, 0, 380, 1080);
            holder.localScale = new Vector3(1 / 3f, 1 / 3f, 1);

            // Bar returns its RectTransform, so the health bar alone can be scaled to 0.66.
            Bar<HealthBarManager>(hud, "Health", 200, 525, 50, new Color(0.8f, 0.1f, 0.1f)).localScale = new Vector3(0.66f, 0.66f, 1);
            Bar<ManaBarManager>(hud, "Mana", 150, 300, 30, new Color(0.1f, 0.3f, 0.9f));
            Bar<LevelBarManager>(hud, "Level", 110, 300, 30, new Color(0.1f, 0.8f, 0.3f));

            GameObject statsPanel = Ui.Image("StatsPanel", hud, 420, 150, 300, 240, Ui.Panel, false).gameObject;
            string[] stats = { "Attack", "Defense", "Speed", "Dexterity", "Vitality", "Wisdom" };
            for (int i = 0; i < stats.Length; i++)
                Ui.Text(stats[i] + "Text", statsPanel.transform, 0, 100 - i * 40, 280, 30, stats[i] + ": 0");
            Button statsButton = Ui.Button("StatsButton", hud, 600, 200, 40, 40, "S");
            StatsButtonHandler statsHandler = statsButton.gameObject.AddComponent<StatsButtonHandler>();
            statsHandler.background = statsPanel;
            EventTrigger trigger = statsButton.gameObject.AddComponent<EventTrigger>();
            // The triggers are used by their position: entry 0 is PointerDown and entry 1 is
            // PointerUp, so the listeners below must keep this order.
            trigger.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerDown });
            trigger.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerUp });
            trigger.triggers[0].callback.AddListener(data => statsHandler.PointerDown());
            trigger.triggers[1].callback.AddListener(data => statsHandler.PointerUp());
            // The stats panel starts hidden; the stats button's handler has been given it as its
            // background.
            statsPanel.SetActive(false);

            Image equipment = Ui.Image("Equipment", hud, 770, -40, 370, 100, Ui.Panel, false);
            string[] slots = { "WeaponSlot", "GarmentSlot", "RingSlot", "OtherSlot" };
            for (int i = 0; i < slots.Length; i++)
                Ui.Image(slots[i], equipment.transform, -120 + i * 80, -50, 70, 70).material = new Material(Art.Outline);
            Button allUse = Ui.Button("AllUseButton", equipment.transform, 0, -120, 160, 40, null);
            Ui.Text("AllUseButtonText", allUse.transform, 0, 0, 160, 40, "Enter");
            Ui.Text("AllUseButtonTooltip", allUse.transform, 0, 30, 300, 20, string.Empty, 12);
            // A GenericInventory sits on the container display under the equipment panel.
            Ui.Rect("ContainerDisplay", equipment.transform, -120, -190, 320, 160).gameObject.AddComponent<GenericInventory>();
            new GameObject("PartyManager").AddComponent<PartyManager>();

            // Kept above the screen until InventoryDisplay slides it in.
            Image inventory = Ui.Image("Inventory", hud, 0, 1325, 1000, 560, Ui.Panel, false);
            Ui.Text("TipText", inventory.transform, 0, -250, 600, 30, "X: drop, C: vault", 12);
            // Returned to GameWorld, which adds the CameraScript listener.
            Button exit = Ui.Button("InventoryExit", inventory.transform, 470, 250, 40, 40, "X");

            Ui.Image("HeldItem", hud, 0, 0, 60, 60, Color.white, false).gameObject.AddComponent<HeldItemHandler>();
            return exit;
        }

        private static RectTransform Bar<T>(Transform hud, string name, float y, float w, float h, Color color) where T : MonoBehaviour
        {
            // For "Health" this makes HealthBar holding HealthIndicator and HealthText, with the
            // manager component on HealthBar.
            RectTransform bar = Ui.Rect(name + "Bar", hud, 770, y, w, h);
            Ui.Image(name + "Indicator", bar, 0, 0, w, h, color, false);
            Ui.Text(name + "Text", bar, 0, 0, w, h, string.Empty);
            bar.gameObject.AddComponent<T>();
            return bar;
        }

        /// <summary>
        /// Recent chat lines, the chat log with its scrollbar, and the chat input.
        /// </summary>
        private static void Chat(Transform hud)
        {
            RectTransform recent = Ui.Rect("RecentChats", hud, -600, -330, 700, 160);
            for (int i = 0; i < 5; i++)
                Ui.Tmp(i.ToString(), recent, 0, -60 + i * 30, 700, 30, string.Empty, true);
            recent.gameObject.AddComponent<RecentChatHandler>();

            Image chat = Ui.Image("GameChat", hud, -600, -200, 700, 360, Ui.Panel, false);
            Ui.Text("ChatLog", chat.transform, 0, 0, 680, 340, string.Empty, 12, TextAnchor.LowerLeft);
            Image bar = Ui.Image("ChatScrollbar", chat.transform, 340, 0, 20, 360, Color.gray);
            // A Scrollbar is added to the ChatScrollbar image, beside the chat log.
            bar.gameObject.AddComponent<Scrollbar>();
            // The chat input hangs directly under the HUD, below the chat panel, and not inside
            // it.
            Ui.Field("ChatInput", hud, -600, -410, 700, 30);
        }

        /// <summary>
        /// Tooltips, the NPC dialog and the quest popup; each script hides its own on Start.
        /// </summary>
        private static void Popups(Transform hud)
        {
            Image tooltip = Ui.Image("EquipmentTooltip", hud, 0, 0, 420, 300, Ui.Panel, false);
            Ui.Image("Image", tooltip.transform, -170, 110, 64, 64, Color.white, false);
            Ui.Text("Name", tooltip.transform, 40, 120, 320, 30, string.Empty);
            Ui.Text("LevelText", tooltip.transform, 40, 90, 320, 20, string.Empty, 12);
            Ui.Image("LevelProgressBar", tooltip.transform, 0, 65, 395, 8, Color.yellow, false);
            Ui.Image("Divider", tooltip.transform, 0, 50, 395, 2, Color.white, false);
            string[] lines = { "Description", "Shots", "Damage", "RateOfFire", "StatBoosts", "Usable" };
            for (int i = 0; i < lines.Length; i++)
                Ui.Text(lines[i], tooltip.transform, 0, 20 - i * 30, 400, 30, string.Empty, 12);
            tooltip.gameObject.AddComponent<EquipmentTooltipHandler>();

            Image chatTooltip = Ui.Image("ChatTooltip", hud, 0, 0, 200, 160, Ui.Panel);
            ChatTooltipHandler chatHandler = chatTooltip.gameObject.AddComponent<ChatTooltipHandler>();
            // These five fields go through Ui.Set by field name, while the other handlers in this
            // file have their fields assigned directly.
            Ui.Set(chatHandler, "nameText", Ui.Text("ChatTooltipName", chatTooltip.transform, 0, 60, 180, 30, string.Empty));
            Ui.Set(chatHandler, "playerSprite", Ui.Image("ChatTooltipSprite", chatTooltip.transform, -70, 20, 40, 40, Color.white, false));
            Ui.Set(chatHandler, "teleportButton", Ui.Button("TeleportButton", chatTooltip.transform, 0, -10, 180, 30, "Teleport"));
            Ui.Set(chatHandler, "messageButton", Ui.Button("MessageButton", chatTooltip.transform, 0, -45, 180, 30, "Message"));
            Ui.Set(chatHandler, "blockButton", Ui.Button("BlockButton", chatTooltip.transform, 0, -80, 180, 30, "Block"));

            QuickDialog dialog = Ui.Image("QuickDialog", hud, 0, 0, 600, 300, Ui.Panel).gameObject.AddComponent<QuickDialog>();
            dialog.HeaderText = Ui.Text("DialogHeader", dialog.transform, 0, 120, 500, 40, string.Empty, 20);
            // The dialog's body text and button caption are TextMeshPro, while its header is a
            // legacy Text.
            dialog.mainText = Ui.Tmp("DialogText", dialog.transform, 0, 20, 560, 150, string.Empty);
            dialog.Button1 = Ui.Button("DialogButton", dialog.transform, 0, -110, 220, 40, null);
            dialog.Button1Text = Ui.Tmp("DialogButtonText", dialog.Button1.transform, 0, 0, 220, 40, string.Empty);
            dialog.CloseButton = Ui.Button("DialogClose", dialog.transform, 280, 130, 30, 30, "X");

            QuestPopup quest = Ui.Image("QuestPopup", hud, 765, -650, 350, 100, Ui.Panel, false).gameObject.AddComponent<QuestPopup>();
            quest.QuestText = Ui.Tmp("QuestText", quest.transform, 0, 25, 330, 40, string.Empty);
            // The status bar starts with a width of 0, matching the "0%" text.
            quest.StatusBar = Ui.Image("StatusBar", quest.transform, 0, -20, 0, 27.5f, Color.yellow, false).rectTransform;
            quest.StatusText = Ui.Tmp("StatusText", quest.transform, 0, -20, 330, 27.5f, "0%");
        }

        /// <summary>
        /// The options window: tabs, content (filled by OptionsHandler from prefabs), exit.
        /// </summary>
        private static void Options(Transform hud)
        {
            GameObject options = Ui.Node("Options", hud);
            RawImage background = Ui.Rect("OptionsBackground", options.transform, 0, 0, 900, 600).gameObject.AddComponent<RawImage>();
            Ui.Image("Darkness", background.transform, 0, 0, 900, 600, new Color(0, 0, 0, 0.5f), false);
            Ui.Rect("OptionsContent", background.transform, 0, 0, 900, 500);
            string[] tabs = { "General", "Controls", "Video", "Audio" };
            // The handler is added to the options node before the tab buttons, because every tab
            // lambda captures it.
            OptionsHandler handler = options.AddComponent<OptionsHandler>();
            for (int i = 0; i < tabs.Length; i++)
            {
                // A copy for each pass, so each tab button passes its own tab name.
                string tab = tabs[i];
                Ui.Button(tab + "Tab", background.transform, -300 + i * 200, 250, 180, 40, tab, () => handler.TabButtonPressed(tab));
            }
            Ui.Button("OptionsExit", background.transform, 420, 270, 40, 40, "X", handler.ExitButtonPressed);
            // BlurHandler sits on the options background.
            background.gameObject.AddComponent<BlurHandler>();
        }

        private static void MapEditor()
        {
            Common();
            GameObject grid = Ui.Node("Grid", null);
            grid.AddComponent<Grid>();
            // PrintWorld in the Editor scene looks up "GroundTilemap" and "ObjectTilemap" by these
            // names.
            MakeTilemap("GroundTilemap", grid.transform);
            MakeTilemap("ObjectTilemap", grid.transform);
            MakeTilemap("RegionTilemap", grid.transform);

            Transform canvas = Ui.Canvas("EditorCanvas").transform;
            Image palette = Ui.Image("Palette", canvas, 830, 0, 160, 1080, Ui.Panel);
            // The three palette content areas share one rectangle, at y 300 and 160 by 400.
            foreach (string content in new[] { "TileContent", "ObjectContent", "RegionContent" })
                Ui.Rect(content, palette.transform, 0, 300, 160, 400);
            Button mode = Ui.Button("ModeButton", palette.transform, 0, -330, 140, 30, "Ground");
            Button draw = Ui.Button("DrawButton", palette.transform, 0, -370, 140, 30, "Draw");
            InputField search = Ui.Field("SearchField", palette.transform, 0, -410, 140, 30);
            Image tooltip = Ui.Image("Tooltip", canvas, 0, 0, 200, 30, Ui.Panel, false);
            Ui.Text("TooltipText", tooltip.transform, 0, 0, 200, 30, string.Empty, 12);

            Camera camera = MakeCamera("Main Camera", 10, true);
            // The Editor component sits on the main camera; the Load and Save buttons are made
            // after it because they bind to its methods.
            Editor editor = camera.gameObject.AddComponent<Editor>();
            editor.DrawButton = draw;
            editor.ModeButton = mode;
            editor.SearchField = search;
            editor.tooltip = tooltip.gameObject;
            Ui.Button("LoadButton", palette.transform, -37, -460, 70, 30, "Load", editor.LoadJSON);
            Ui.Button("SaveButton", palette.transform, 37, -460, 70, 30, "Save", editor.Save);
        }
    }
}
