/*
 * A Unity tile map editor. Start builds three palettes of UI buttons for ground tiles, objects and
 * regions, laid out in a three-column grid. Update then turns mouse input into draw, erase or pick
 * actions on three Tilemaps. The Tilemaps are only the visible layer: the map content itself lives
 * in three dictionaries keyed by cell, which SetTile, SetObject and SetRegion keep in step with
 * the Tilemaps. Save packs those dictionaries into a compressed JSON file, and LoadJSON clears
 * everything and replays such a file through the same three setters. Start must run first, because
 * it creates the dictionaries, lists and colours the other methods use.
 */
using Ionic.Zlib;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Color = UnityEngine.Color;
using Object = UnityEngine.Object;
using Rect = UnityEngine.Rect;
using Vector2 = UnityEngine.Vector2;

public class Editor : MonoBehaviour {
    /// <summary>
    /// Region kinds stored per cell, with None meaning no region. Save writes the names with
    /// underscores, and LoadJSON also accepts spaces in their place.
    /// </summary>
    internal enum TileRegion : byte {
        None = 0,
        Spawn = 1,
        Realm_Portals = 2,
        Store_1 = 3,
        Store_2 = 4,
        Store_3 = 5,
        Store_4 = 6,
        Store_5 = 7,
        Store_6 = 8,
        Vault = 9,
        Loot = 10,
        Defender = 11,
        Hallway = 12,
        Enemy = 13,
        Hallway_1 = 14,
        Hallway_2 = 15,
        Hallway_3 = 16,
        Store_7 = 17,
        Store_8 = 18,
        Store_9 = 19,
        Gifting_Chest = 20,
        Store_10 = 21,
        Store_11 = 22,
        Store_12 = 23,
        Store_13 = 24,
        Store_14 = 25,
        Store_15 = 26,
        Store_16 = 27,
        Store_17 = 28,
        Store_18 = 29,
        Store_19 = 30,
        Store_20 = 31,
        Store_21 = 32,
        Store_22 = 33,
        Store_23 = 34,
        Store_24 = 35,
        Item_Spawn_Point = 36,
        Store_25 = 37,
        Store_26 = 38,
        Store_27 = 39,
        Store_28 = 40,
        Store_29 = 41,
        Store_30 = 42,
        QuestMonsterRegion = 43,
        Store_32 = 44,
        Store_33 = 45,
        Store_34 = 46,
        Store_35 = 47,
        Store_36 = 48,
        Store_37 = 49,
        Store_38 = 50,
        Store_39 = 51,
        Store_40 = 52,
        Supporter_Region = 53,
    }
    /// <summary>
    /// File layout: data is a zlib-compressed run of 16-bit indices into dict, one per cell, with y
    /// as the outer loop and x as the inner. It holds width * height entries.
    /// </summary>
    private struct Json_dat {
        public byte[] data;
        public int width;
        public int height;
        public Loc[] dict;
    }
    /// <summary>
    /// One distinct combination of ground name, object and region. Save keeps one Loc per distinct
    /// combination, and cells refer to it by position in the array.
    /// </summary>
    private struct Loc : IEquatable<Loc> {
        public string ground;

        public MapObject obj;

        public string region;

        public static bool operator ==(Loc a, Loc b) {
            return a.Equals(b);
        }

        public static bool operator !=(Loc a, Loc b) {
            return a.Equals(b) == false;
        }

        public override bool Equals(object obj) {
            if (obj.GetType() != GetType())
                return false;

            return Equals((Loc)obj);
        }

        /// <summary>
        /// Comparing obj with == uses MapObject's operator, so two cells without an object compare
        /// equal.
        /// </summary>
        public bool Equals(Loc other) {
            return ground == other.ground && obj == other.obj && region == other.region;
        }

        public override int GetHashCode() {
            return obj.GetHashCode() / 3 + region.GetHashCode() / 3 + ground.GetHashCode() / 3;
        }
    }
    /// <summary>
    /// A decoded Loc. Equality compares tile id, object id, name and region.
    /// </summary>
    private struct TerrainTile : IEquatable<TerrainTile> {
        public string Name { get; set; }

        public TileRegion Region { get; set; }

        public ushort TileId { get; set; }

        public string TileObj { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        public bool Equals(TerrainTile other) {
            return TileId == other.TileId && TileObj == other.TileObj && Name == other.Name && Region == other.Region;
        }
    }
    /// <summary>
    /// OnDrawButtonClicked cycles through these in order: Draw, Erase, Select, then back to Draw.
    /// </summary>
    private enum DrawMode {
        Draw,
        Erase,
        Select,
    }
    /// <summary>
    /// The palette and Tilemap currently being edited. OnModeButtonClicked cycles Ground, Object,
    /// Region.
    /// </summary>
    private enum List {
        Ground,
        Object,
        Region
    }

    public Button DrawButton;
    public Button ModeButton;
    public InputField SearchField;
    public GameObject tooltip;

    private EmbeddedData data;
    private Tilemap groundTileMap;
    private Tilemap objectTileMap;
    private Tilemap regionTileMap;
    /// <summary>
    /// Map content keyed by cell. A cell absent from a dictionary has nothing on that layer, so the
    /// setters remove keys rather than store null or None.
    /// </summary>
    private Dictionary<Vector3Int, ObjectDescription> mapObjects;
    private Dictionary<Vector3Int, GroundDescription> mapTiles;
    private Dictionary<Vector3Int, TileRegion> mapRegions;
    private List<GameObject> tiles;
    private List<GameObject> objects;
    private List<GameObject> regions;
    private Dictionary<TileRegion, Color> regionColors;
    /// <summary>
    /// Name of the chosen palette button: a ground type number as text, an object name, or a region
    /// enum name.
    /// </summary>
    private string selected;
    private List currentType;
    private DrawMode currentDrawMode;

    private void Start() {
        //Search Fields
        SearchField.onValueChanged.AddListener(a => {
            OnSearchChanged();
        });
        ModeButton.onClick.AddListener(() => {
            OnModeButtonClicked();
        });
        DrawButton.onClick.AddListener(() => {
            OnDrawButtonClicked();
        });

        // The scene must contain objects with exactly these names, each carrying a Tilemap
        // component.
        groundTileMap = GameObject.Find("GroundTilemap").GetComponent<Tilemap>();
        objectTileMap = GameObject.Find("ObjectTilemap").GetComponent<Tilemap>();
        regionTileMap = GameObject.Find("RegionTilemap").GetComponent<Tilemap>();

        data = new EmbeddedData();

        tiles = new List<GameObject>();
        objects = new List<GameObject>();
        regions = new List<GameObject>();

        mapObjects = new Dictionary<Vector3Int, ObjectDescription>();
        mapTiles = new Dictionary<Vector3Int, GroundDescription>();
        mapRegions = new Dictionary<Vector3Int, TileRegion>();

        regionColors = new Dictionary<TileRegion, Color>();

        tooltip.SetActive(false);

        // Buttons go three per row at x -40, 0 or 40, with rows 40 apart from y 164 down. For
        // example, i = 4 gives column 1 (x 0) and row 1 (y 124).
        int i = 0;
        foreach (var tile in data.tiles.Values.Where(x => x.Name != "Nothing")) {
            // Ground buttons are named by type number so that UShortParseFast can turn the name
            // back into a key of data.tiles.
            GameObject bt = new GameObject(tile.ObjectType.ToString());
            bt.transform.parent = GameObject.Find("TileContent").transform;
            bt.MoveLocal(i % 3 == 0 ? -40 : i % 3 == 1 ? 0 : 40, 164 - (i / 3) * 40, 0);
            i++;
            bt.SetScale(Vector3.one);
            bt.AddComponent<Image>().rectTransform.sizeDelta = new Vector2(34, 34);
            tiles.Add(bt);

            GameObject icon = new GameObject("Image") { transform = { parent = bt.transform } };
            icon.MoveLocal(Vector3.zero);
            icon.SetScale(Vector3.one);
            // The ground texture is a TileBase, not a sprite. It is placed at cell (0,0) briefly
            // so that GetSprite can return its sprite, and the cell is cleared after the loop.
            groundTileMap.SetTile(Vector3Int.zero, tile.Textures[0]);
            Image bi = icon.AddComponent<Image>();
            bi.sprite = groundTileMap.GetSprite(Vector3Int.zero);
            bi.rectTransform.sizeDelta = new Vector2(32, 32);
            bi.raycastTarget = false;
        }
        groundTileMap.SetTile(Vector3Int.zero, null);

        i = 0;
        foreach (var tile in data.objectsByName.Values) {
            GameObject bt = new GameObject(tile.Name);
            bt.transform.parent = GameObject.Find("ObjectContent").transform;
            bt.MoveLocal(i % 3 == 0 ? -40 : i % 3 == 1 ? 0 : 40, 164 - (i / 3) * 40, 0);
            i++;
            bt.SetScale(Vector3.one);
            bt.AddComponent<Image>().rectTransform.sizeDelta = new Vector2(34, 34);
            objects.Add(bt);

            GameObject icon = new GameObject("Image") { transform = { parent = bt.transform } };
            icon.MoveLocal(Vector3.zero);
            icon.SetScale(Vector3.one);
            Image bi = icon.AddComponent<Image>();
            bi.sprite = tile.Textures[0];
            bi.rectTransform.sizeDelta = new Vector2(32, 32);
            bi.raycastTarget = false;
        }

        i = 0;
        foreach (TileRegion treg in Enum.GetValues(typeof(TileRegion))) {
            if (treg == TileRegion.None)
                continue;
            GameObject bt = new GameObject(treg.ToString());
            bt.transform.parent = GameObject.Find("RegionContent").transform;
            bt.MoveLocal(i % 3 == 0 ? -40 : i % 3 == 1 ? 0 : 40, 164 - (i / 3) * 40, 0);
            i++;
            bt.SetScale(Vector3.one);
            Image image = bt.AddComponent<Image>();
            image.rectTransform.sizeDelta = new Vector2(34, 34);
            regions.Add(bt);

            GameObject icon = new GameObject("Image") { transform = { parent = bt.transform } };
            icon.MoveLocal(Vector3.zero);
            icon.SetScale(Vector3.one);
            image = icon.AddComponent<Image>();
            // Each region gets a random fully saturated colour with brightness 0.5 to 1, so
            // colours differ from run to run. SetRegion reuses the colour at half alpha.
            image.color = UnityEngine.Random.ColorHSV(0f, 1f, 1f, 1f, 0.5f, 1f);
            image.rectTransform.sizeDelta = new Vector2(32, 32);
            image.raycastTarget = false;
            regionColors.Add(treg, image.color);
        }

        currentType = List.Ground;
        currentDrawMode = DrawMode.Draw;
        // Shows only the ground palette and applies the empty search filter, which also lays the
        // buttons out.
        SetList();
    }

    private void Update() {
        //UI detection
        PointerEventData pointer = new PointerEventData(EventSystem.current) {
            position = Input.mousePosition
        };
        // When the pointer is over no UI element, casts stays empty. That is the only case in
        // which clicks edit the map or keys move the camera.
        List<RaycastResult> casts = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointer, casts);
        if (Input.GetMouseButton(0) && casts.Count == 0) {
            //Ignore UI clicks for drawing
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // The ground Tilemap's grid is used for all three layers, so they must share cell
            // layout.
            Vector3Int posg = groundTileMap.WorldToCell(pos);
            if (currentDrawMode == DrawMode.Draw) {
                switch (currentType) {
                    case List.Ground:
                        if (selected != null)
                            SetTile(posg, data.tiles[selected.UShortParseFast()]);
                        break;
                    case List.Object:
                        if (selected != null)
                            SetObject(posg, data.objectsByName[selected]);
                        break;
                    case List.Region:
                        if (selected != null)
                            SetRegion(posg, (TileRegion)Enum.Parse(typeof(TileRegion), selected));
                        break;
                }
            } else if (currentDrawMode == DrawMode.Erase) {
                switch (currentType) {
                    case List.Ground:
                        SetTile(posg, null);
                        break;
                    case List.Object:
                        SetObject(posg, null);
                        break;
                    case List.Region:
                        SetRegion(posg, TileRegion.None);
                        break;
                }
            } else if (currentDrawMode == DrawMode.Select) {
                switch (currentType) {
                    case List.Ground:
                        // Tile names are set by the setters to match palette button names, so a
                        // picked name can be used directly as the selection.
                        selected = (groundTileMap.GetTile(posg) != null) ? groundTileMap.GetTile(posg).name : selected;
                        break;
                    case List.Object:
                        selected = (objectTileMap.GetTile(posg) != null) ? objectTileMap.GetTile(posg).name : selected;
                        break;
                    case List.Region:
                        selected = (regionTileMap.GetTile(posg) != null) ? regionTileMap.GetTile(posg).name : selected;
                        break;
                }
                // Highlights the matching button, then drops back to Draw so the picked item is
                // painted on the next held click.
                foreach (var obj in GetCurrentList()) {
                    obj.GetComponent<Image>().color = obj.name == selected ? Color.green : Color.white;
                }
                currentDrawMode = DrawMode.Draw;
                DrawButton.GetComponentInChildren<Text>().text = currentDrawMode.ToString();
            }
        }
        //Selection detection
        if (Input.GetMouseButtonDown(0)) {
            // A click on a palette button clears every highlight and marks only that button green.
            for (int i = 0; i < casts.Count; i++) {
                if (GetCurrentList().Contains(casts[i].gameObject)) {
                    Image img = casts[i].gameObject.GetComponent<Image>();
                    foreach (var obj in GetCurrentList()) {
                        obj.GetComponent<Image>().color = Color.white;
                    }
                    img.color = Color.green;
                    selected = casts[i].gameObject.name;
                }
            }
        }
        //Tooltip
        for (int i = 0; i < casts.Count; i++) {
            if (!GetCurrentList().Contains(casts[i].gameObject)) {
                tooltip.SetActive(false);
            } else {
                tooltip.Move(Input.mousePosition);
                // Ground buttons are named by number, so the tooltip looks up the readable tile
                // name. Other lists show the button name itself.
                tooltip.GetComponentInChildren<Text>(true).text = currentType == List.Ground ? data.tiles[casts[i].gameObject.name.UShortParseFast()].Name : casts[i].gameObject.name;
                tooltip.SetActive(true);
                break;
            }
        }

        if (casts.Count == 0) {
            tooltip.SetActive(false);
            gameObject.transform.Translate(new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical")));
            if (Input.GetAxis("Mouse ScrollWheel") != 0) {
                // Zoom changes by deltaTime * scroll * 2000 and stays within 5 to 250. For
                // example, a scroll of 0.1 at 0.016 s per frame shrinks the size by 3.2.
                gameObject.transform.GetComponent<Camera>().orthographicSize = Mathf.Clamp(gameObject.transform.GetComponent<Camera>().orthographicSize - Time.deltaTime * Input.GetAxis("Mouse ScrollWheel") * 2000, 5, 250);
            }
        }
    }

    /// <summary>
    /// Shows only the buttons whose text contains the search text, ignoring case, and packs the
    /// visible ones into the grid again. Blank search text shows all of them.
    /// </summary>
    public void OnSearchChanged() {
        int i = 0;
        foreach (var button in GetCurrentList()) {
            string toSearch = String.Empty;
            switch (currentType) {
                case List.Ground:
                    toSearch = data.tiles[button.name.UShortParseFast()].Name;
                    break;
                case List.Object:
                    toSearch = button.name;
                    break;
            }
            button.SetActive(toSearch.ToLower().Contains(SearchField.text.ToLower()) || SearchField.text.IsNullOrWhiteSpace());
            if (button.activeSelf) {
                button.MoveLocal(i % 3 == 0 ? -40 : i % 3 == 1 ? 0 : 40, 164 - ((i / 3) * 40), 0);
                i++;
            }
        }
    }

    private void SetList() {
        foreach (var obj in tiles.Concat(objects).Concat(regions)) {
            obj.SetActive(false);
        }
        foreach (var obj in GetCurrentList()) {
            obj.SetActive(true);
        }
        // The region overlay is drawn only while regions are being edited.
        regionTileMap.gameObject.SetActive(currentType == List.Region);
        OnSearchChanged();
    }

    private List<GameObject> GetCurrentList() {
        switch (currentType) {
            case List.Ground:
                return tiles;
            case List.Object:
                return objects;
            case List.Region:
                return regions;
            default:
                return tiles;
        }
    }

    private void OnModeButtonClicked() {
        switch (currentType) {
            case List.Ground:
                currentType = List.Object;
                break;
            case List.Object:
                currentType = List.Region;
                break;
            case List.Region:
                currentType = List.Ground;
                break;
        }
        ModeButton.GetComponentInChildren<Text>().text = currentType.ToString();
        SetList();
    }

    private void OnDrawButtonClicked() {
        switch (currentDrawMode) {
            case DrawMode.Draw:
                currentDrawMode = DrawMode.Erase;
                break;
            case DrawMode.Erase:
                currentDrawMode = DrawMode.Select;
                break;
            case DrawMode.Select:
                currentDrawMode = DrawMode.Draw;
                break;
        }
        DrawButton.GetComponentInChildren<Text>().text = currentDrawMode.ToString();
    }

    private void SetTile(Vector3Int pos, GroundDescription desc) {
        if (mapTiles.ContainsKey(pos)) {
            if (desc == null) {
                mapTiles.Remove(pos);
            } else {
                mapTiles[pos] = desc;
            }
        } else {
            if (desc != null)
                mapTiles.Add(pos, desc);
        }
        // A null description, or one without a texture, clears the cell.
        if ((desc?.Textures[0]) == null) {
            groundTileMap.SetTile(pos, null);
            return;
        }
        TileBase ct = desc.Textures[0];
        // This renames the shared texture asset used by every cell of this ground type. Select
        // mode reads that name back.
        ct.name = desc.ObjectType.ToString();
        groundTileMap.SetTile(pos, ct);
    }

    private void SetObject(Vector3Int pos, ObjectDescription desc) {
        if (mapObjects.ContainsKey(pos)) {
            if (desc == null) {
                mapObjects.Remove(pos);
            } else {
                mapObjects[pos] = desc;
            }
        } else {
            if (desc != null)
                mapObjects.Add(pos, desc);
        }
        // Every object cell gets its own tile instance, so the previous one is destroyed before it
        // is replaced.
        Destroy(objectTileMap.GetTile(pos));
        if (desc != null) {
            CustomTileBase ct = (CustomTileBase)ScriptableObject.CreateInstance(typeof(CustomTileBase));
            ct.sprite = desc.Textures[0];
            // A sprite from the Walls sheet is drawn at 8 pixels per unit, so it covers four times
            // the world area it would at 32.
            ct.pixelsPerUnit = desc.Texture.File == "Walls" ? 8 : 32;
            ct.name = desc.Name;
            objectTileMap.SetTile(pos, ct);
            return;
        }
        objectTileMap.SetTile(pos, null);
    }

    private void SetRegion(Vector3Int pos, TileRegion region) {
        if (mapRegions.ContainsKey(pos)) {
            if (region == TileRegion.None) {
                mapRegions.Remove(pos);
            } else {
                mapRegions[pos] = region;
            }
        } else {
            if (region != TileRegion.None)
                mapRegions.Add(pos, region);
        }
        Destroy(regionTileMap.GetTile(pos));
        if (region != TileRegion.None) {
            CustomTileBase ct = (CustomTileBase)ScriptableObject.CreateInstance(typeof(CustomTileBase));
            // Region cells have no sprite, so CustomTileBase draws its blank sprite tinted by this
            // half-transparent colour.
            ct.color = new Color(regionColors[region].r, regionColors[region].g, regionColors[region].b, 0.5f);
            ct.name = region.ToString();
            regionTileMap.SetTile(pos, null);
            regionTileMap.SetTile(pos, ct);
            return;
        }
        regionTileMap.SetTile(pos, null);
    }

    /// <summary>
    /// Reads from the same fixed path Save writes to. The three layers are emptied first, so the
    /// loaded map replaces the current one.
    /// </summary>
    public void LoadJSON() {
        objectTileMap.ClearAllTiles();
        mapObjects.Clear();
        groundTileMap.ClearAllTiles();
        this.mapTiles.Clear();
        regionTileMap.ClearAllTiles();
        mapRegions.Clear();

        Json_dat json = JsonConvert.DeserializeObject<Json_dat>(File.ReadAllText(Application.dataPath + "/Resources/Maps/Current.json"));
        byte[] data = ZlibStream.UncompressBuffer(json.data);
        Dictionary<short, TerrainTile> dict = new Dictionary<short, TerrainTile>();
        for (int i = 0; i < json.dict.Length; i++) {
            Loc loc = json.dict[i];
            // A missing ground, or one not found in id2type_tile, becomes "Nothing", which the
            // cell loop below leaves unpainted.
            if (loc.ground == null)
                loc.ground = "Nothing";
            if (!this.data.id2type_tile.TryGetValue(loc.ground, out ushort tileType)) {
                Debug.LogError($"ERROR loading ground: '{loc.ground}' whilst converting a json map. Converting to Nothing");
                loc.ground = "Nothing";
                this.data.id2type_tile.TryGetValue(loc.ground, out tileType);
            }
            // Keys are the entry positions in json.dict, the same indices Save wrote for each
            // cell.
            dict[(short)i] = new TerrainTile {
                TileId = tileType,
                TileObj = loc.obj?.id ?? String.Empty,
                Name = loc.obj?.name ?? String.Empty,
                Region = loc.region == null ? TileRegion.None : (TileRegion)Enum.Parse(typeof(TileRegion), loc.region.Replace(' ', '_'))
            };
        }

        // Cells are placed from (0,0) upward, so a map saved at any offset loads with its
        // lower-left corner at the origin.
        TerrainTile[,] mapTiles = new TerrainTile[json.width, json.height];
        using (NReader r = new NReader(new MemoryStream(data))) {
            for (int y = 0; y < json.height; y++) {
                for (int x = 0; x < json.width; x++) {
                    mapTiles[x, y] = dict[r.ReadInt16()];
                    if (this.data.tiles[mapTiles[x, y].TileId].Name != "Nothing") {
                        SetTile(new Vector3Int(x, y, 0), this.data.tiles[mapTiles[x, y].TileId]);
                    }
                    // A cell without an object has an empty TileObj, which fails the ContainsKey
                    // check and places nothing.
                    if (mapTiles[x, y].TileObj != null && this.data.objectsByName.ContainsKey(mapTiles[x, y].TileObj)) {
                        SetObject(new Vector3Int(x, y, 0), this.data.objectsByName[mapTiles[x, y].TileObj]);
                    }
                    if (mapTiles[x, y].Region != TileRegion.None) {
                        SetRegion(new Vector3Int(x, y, 0), mapTiles[x, y].Region);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Bounds come from ground and object cells only, so region cells outside them are not saved.
    /// For cells at (2,3) and (5,4), the result starts at (2,3) with size 4 by 2.
    /// </summary>
    private RectInt GetMapRect() {
        int xmin = Int32.MaxValue, ymin = Int32.MaxValue, xmax = Int32.MinValue, ymax = Int32.MinValue;
        foreach (var pos in mapObjects.Keys.Concat(mapTiles.Keys)) {
            if (pos.x < xmin)
                xmin = pos.x;
            if (pos.x > xmax)
                xmax = pos.x;
            if (pos.y < ymin)
                ymin = pos.y;
            if (pos.y > ymax)
                ymax = pos.y;
        }
        return new RectInt(new Vector2Int(xmin, ymin), new Vector2Int(xmax - xmin + 1, ymax - ymin + 1));
    }

    public void Save() {
        Json_dat json;
        var r = GetMapRect();
        json.width = r.width;
        json.height = r.height;

        // dat is searched linearly with Loc.Equals, so each distinct combination is stored once.
        // Cells refer to it by a short index.
        var dat = new List<Loc>();
        MemoryStream cellStream = new MemoryStream();
        NWriter cellWriter = new NWriter(cellStream);
        // Rows go from y outward and cells within a row from x, matching the order in which
        // LoadJSON reads them back.
        for (int y = r.yMin; y < r.yMax; y++) {
            for (int x = r.xMin; x < r.xMax; x++) {
                Loc loc = new Loc();
                Vector3Int pos = new Vector3Int(x, y, 0);
                if (mapTiles.ContainsKey(pos)) {
                    loc.ground = mapTiles[pos].Name;
                }
                if (mapObjects.ContainsKey(pos)) {
                    loc.obj = new MapObject() {
                        id = mapObjects[pos].Name,
                    };
                } else {
                    loc.obj = null;
                }
                if (mapRegions.ContainsKey(pos)) {
                    loc.region = mapRegions[pos].ToString();
                }
                // For example, a 3x2 area of one ground with an object in the fourth cell gives
                // two entries and the indices 0,0,0,1,0,0.
                if (!dat.Contains(loc))
                    dat.Add(loc);
                cellWriter.Write((short)dat.IndexOf(loc));
            }
        }
        json.dict = dat.ToArray();
        // Only the index stream is compressed. The dictionary stays as plain JSON.
        json.data = ZlibStream.CompressBuffer(cellStream.ToArray());

        var fileName = Application.dataPath + "/Resources/Maps/Current.json";
        // Before overwriting, the existing file is moved to Backups, named by its creation time as
        // a file-time number.
        if (File.Exists(fileName)) {
            Directory.CreateDirectory(Application.dataPath + "/Resources/Maps/Backups");
            long t = File.GetCreationTime(fileName).ToFileTime();
            File.Move(fileName, Application.dataPath + String.Format("/Resources/Maps/Backups/{0}.json", t));
        }
        // Ignoring nulls drops absent ground, object and region fields. LoadJSON then reads them
        // as null and applies its defaults.
        File.WriteAllText(fileName, JsonConvert.SerializeObject(json, new JsonSerializerSettings() {
            NullValueHandling = NullValueHandling.Ignore
        }));
        // A file written under a name just freed may keep the old file's creation time, which
        // would give the next backup the same name as this one.
        File.SetCreationTime(fileName, DateTime.Now);
    }
}

/// <summary>
/// A Tilemap tile that draws either a given sprite at a chosen pixels-per-unit, or the blank sprite
/// tinted by color.
/// </summary>
internal class CustomTileBase : TileBase {
    internal Sprite sprite = null;

    internal Color color = Color.white;

    internal float pixelsPerUnit = 32;

    private Sprite tileSprite;

    public override void GetTileData(Vector3Int position, UnityEngine.Tilemaps.ITilemap tilemap, ref UnityEngine.Tilemaps.TileData tileData) {
        // The sprite is rebuilt once, from the source sprite's texture area with a centred pivot,
        // and then cached. Later changes to sprite or pixelsPerUnit do not affect a tile that has
        // already been drawn.
        tileData.sprite = sprite != null ? (tileSprite = tileSprite ?? Sprite.Create(sprite.texture, sprite.rect, new Vector2(.5f, .5f), pixelsPerUnit)) : UnityEngine.Resources.Load<Sprite>("Sprites/Blank");
        tileData.color = color;
    }
}

/// <summary>
/// Object reference in a saved cell. Equality compares name and id.
/// </summary>
internal class MapObject : IEquatable<MapObject> {
    public string name;

    public string id;

    /// <summary>
    /// A null left side is handled here, so Loc can compare cells that have no object.
    /// </summary>
    public static bool operator ==(MapObject a, MapObject b) {
        if (a is null)
            return (b is null);

        return a.Equals(b);
    }

    public static bool operator !=(MapObject a, MapObject b) {
        if (a is null)
            return (b is null == false);

        return a.Equals(b) == false;
    }

    public override bool Equals(object obj) {
        if (obj.GetType() != GetType())
            return false;

        return Equals((MapObject)obj);
    }

    public bool Equals(MapObject other) {
        if (other == null)
            return false;

        return name == other.name && id == other.id;
    }

    /// <summary>
    /// Each hash is halved before adding.
    /// </summary>
    public override int GetHashCode() {
        return id.GetHashCode() / 2 + name.GetHashCode() / 2;
    }
}
