/*
 * Builds and drives the character selection list from an account XML reply. OnXml loads the
 * embedded game data, fills in the header and silver display, and creates one clickable row per
 * character plus one create row for each free slot up to the account limit. Every row goes into
 * selections, which Update scrolls together with the buy slot button and which OnXml destroys and
 * rebuilds on each call. Clicking a character row stores its id and fades out the title screen
 * before loading the game scene. The buy button checks silver locally, then asks the server for an
 * extra slot and adds one create row on success.
 */
using core.models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CharacterSelectionHandler : MonoBehaviour
{
    /// <summary>
    /// Every row created by OnXml or AddCreateButton, in top-to-bottom order. Scrolling, the
    /// placement of new rows and the buy button position all rely on First and Last of this list.
    /// </summary>
    private readonly List<GameObject> selections = new List<GameObject>();
    public Sprite CharacterBackground;
    public Text Header;
    public TitleScreenController Controller;
    public RectTransform BuyCharacterSlotButton;
    public Canvas CharacterCreationCanvas;
    public Text ErrorText;
    public RectMask2D SelectionsMask;

    /// <summary>
    /// Gap in UI units between the top anchor and the first row. Rows then sit 50 units apart, so
    /// row n is at -(n*50+25).
    /// </summary>
    const ushort DISTANCE_FROM_HEADER = 25;
    private SilverDisplay silverDisplay;
    private SilverDisplay buySlotSilverDisplay;

    /// <summary>
    /// Slot limit from the maxNumChars attribute of the Chars element, raised by one after each
    /// successful slot purchase.
    /// </summary>
    private int maxChars;
    /// <summary>
    /// Header template captured on the first OnXml call, so $USER can still be replaced on later
    /// calls after Header.text has been overwritten.
    /// </summary>
    private string headerText;

    private void Start()
    {
        // Price tag on the buy slot button, fixed at 1000, the same amount OnSlotPurchase checks
        // against.
        this.buySlotSilverDisplay = new SilverDisplay(
            this.BuyCharacterSlotButton,
            TitleScreenController.GameData,
            new Vector2(190, 0)
        );
        this.buySlotSilverDisplay.SetScale(0.8f, 0.8f);
        this.buySlotSilverDisplay.SetAmount(1000);
    }

    private void Update()
    {
        // Scroll wheel input moves every row and the buy button by 150 units per axis unit.
        // Nothing happens while the list is empty.
        if (Input.GetAxis("Mouse ScrollWheel") != 0 && selections.Count > 0)
        {
            float delta = Input.GetAxis("Mouse ScrollWheel") * 150f;

            var objTransform = selections.First().transform as RectTransform;
            // Skips a step that would put the first row's anchored y below -50 or the buy button's
            // anchored y above -400. Example: with the first row at -25 and a wheel value of 0.1,
            // delta is 15 and the row would reach -40, which is allowed. A second such step would
            // reach -55, so that whole step is dropped rather than clamped.
            if (objTransform.anchoredPosition.y - delta < -50f || BuyCharacterSlotButton.anchoredPosition.y - delta > -400f)
                return;

            foreach (GameObject go in selections)
                GameObjectUtils.Move(go, go.transform.position.x, go.transform.position.y - delta, 0);

            GameObjectUtils.Move(BuyCharacterSlotButton.gameObject, BuyCharacterSlotButton.gameObject.transform.position.x, BuyCharacterSlotButton.gameObject.transform.position.y - delta, 0);
        }
    }

    internal void OnXml(XElement xml)
    {
        // Each data element is converted to bytes, decompressed and decoded as ASCII into the
        // static EmbeddedData strings, and all four are set before GameData is rebuilt below.
        EmbeddedData.OBJECTJSON = Encoding.ASCII.GetString(Compressor.Decompress(Utils.StringToByteArray(xml.Element("Objects").Value)));
        EmbeddedData.GROUNDJSON = Encoding.ASCII.GetString(Compressor.Decompress(Utils.StringToByteArray(xml.Element("Ground").Value)));
        EmbeddedData.ITEMJSON = Encoding.ASCII.GetString(Compressor.Decompress(Utils.StringToByteArray(xml.Element("Items").Value)));
        EmbeddedData.PROJECTILEJSON = Encoding.ASCII.GetString(Compressor.Decompress(Utils.StringToByteArray(xml.Element("Projectiles").Value)));

        TitleScreenController.GameData = new EmbeddedData();

        // The silver display is created once and reused; later calls only update its amount.
        if (silverDisplay == null)
            silverDisplay = new SilverDisplay(Header.transform, TitleScreenController.GameData, new Vector2(350f, 0));

        this.silverDisplay.SetAmount(Utils.IntParseFast(xml.Element("Silver").Value));

        this.maxChars = Utils.IntParseFast(xml.Element("Chars").Attribute("maxNumChars").Value);
        if (headerText == null)
            headerText = Header.text;
        Header.text = headerText.Replace("$USER", xml.Element("Name").Value);

        // Rows from a previous call are destroyed before the list is rebuilt, so repeated replies
        // don't stack rows.
        selections.ForEach(selection => Destroy(selection));
        selections.Clear();

        // The //Char path searches the whole document from its root, not only inside Chars.
        XElement[] characters = xml.Element("Chars").XPathSelectElements("//Char").ToArray();
        // Every row copies the buy slot button's color set, so all buttons share the same tints.
        ColorBlock buttonColors = BuyCharacterSlotButton.GetComponent<Button>().colors;
        int count = 0;
        foreach (XElement cs in characters)
        {
            GameObject selection = new GameObject(cs.Attribute("id").Value);
            RectTransform selectionTransform = selection.AddComponent<RectTransform>();
            selectionTransform.SetParent(SelectionsMask.transform);
            selectionTransform.anchorMin = new Vector2(0.5f, 1f);
            selectionTransform.anchorMax = new Vector2(0.5f, 1f);
            // count places rows 50 units apart: the first at -25, the second at -75, the third at
            // -125.
            selectionTransform.anchoredPosition = new Vector2(0, count++ * -50 - DISTANCE_FROM_HEADER);
            selectionTransform.sizeDelta = new Vector2(500, 44);

            Image background = selection.AddComponent<Image>();
            background.type = Image.Type.Sliced;
            background.sprite = CharacterBackground;

            Button button = selection.AddComponent<Button>();
            // The row's name holds the character id attribute, which is parsed to ushort only when
            // the row is clicked.
            button.onClick.AddListener(() => OnSelection(Utils.UShortParseFast(selection.name)));
            button.onClick.AddListener(() => AudioHandler.PlaySound("Fantasy/Special Click 03", 0.33f));
            button.colors = buttonColors;

            GameObject iconGameObject = new GameObject("icon");
            Image icon = iconGameObject.AddComponent<Image>();
            iconGameObject.transform.SetParent(selection.transform);
            iconGameObject.transform.localPosition = new Vector2(-185f, 0f);
            (iconGameObject.transform as RectTransform).sizeDelta = new Vector2(24, 24);

            GameObject textGameObject = new GameObject("nameText");
            textGameObject.transform.SetParent(selection.transform);
            textGameObject.transform.localPosition = new Vector2(-40f, 0f);
            Text text = textGameObject.AddComponent<Text>();
            GameFonts.Configure(
                text,
                TextAnchor.MiddleLeft,
                12
            );
            (textGameObject.transform as RectTransform).sizeDelta = new Vector2(250, 20);

            // If ObjectType doesn't parse or isn't among the loaded objects, the row keeps an
            // empty icon and no label.
            if (ushort.TryParse(cs.Element("ObjectType").Value, out ushort objType) && TitleScreenController.GameData.objects.ContainsKey(objType))
            {
                ObjectDescription od = TitleScreenController.GameData.objects[objType];
                icon.sprite = od.Textures[0];
                text.text = "Level " + cs.Element("Level").Value + " " + od.Name;
            }

            GameObjectUtils.SetScale(selection, 1f, 1f, 0f);
            selections.Add(selection);
        }

        // Fills the remaining free slots with create rows. With 2 characters and a limit of 4,
        // indices 2 and 3 are added.
        for (int i = characters.Length; i < this.maxChars; i++)
            AddCreateButton(i, 50f);
    }

    /// <summary>
    /// Appends a create row moveAmount below the current last row, or at its index slot when the
    /// list is empty, then moves the buy button moveAmount below the new row. The row goes into
    /// selections, so it scrolls with the list and is destroyed by the next OnXml.
    /// </summary>
    private void AddCreateButton(int index, float moveAmount)
    {
        GameObject createButtonObj = new GameObject("CreateCharacterButton" + index);
        RectTransform createTransform = createButtonObj.AddComponent<RectTransform>();
        createTransform.SetParent(SelectionsMask.transform);
        createTransform.anchorMin = new Vector2(0.5f, 1f);
        createTransform.anchorMax = new Vector2(0.5f, 1f);
        createTransform.sizeDelta = new Vector2(500, 44);

        // Following the last row's current world position keeps the new row directly under it even
        // after scrolling.
        if(selections.Count > 0)
            createTransform.position = new Vector2(selections.Last().transform.position.x, selections.Last().transform.position.y - moveAmount);
        else createTransform.anchoredPosition = new Vector2(0, index * -50 - DISTANCE_FROM_HEADER);

        Image background = createButtonObj.AddComponent<Image>();
        background.type = Image.Type.Sliced;
        background.sprite = CharacterBackground;

        Button createButton = createButtonObj.AddComponent<Button>();
        createButton.onClick.AddListener(() => Controller.SwipeRightTo(CharacterCreationCanvas));
        createButton.onClick.AddListener(() => AudioHandler.PlaySound("Fantasy/Special Click 03", 0.33f));
        createButton.colors = BuyCharacterSlotButton.GetComponent<Button>().colors;

        GameObject textGameObject = new GameObject("text");
        textGameObject.transform.SetParent(createButtonObj.transform);
        textGameObject.transform.localPosition = new Vector2(0f, 0f);
        Text text = textGameObject.AddComponent<Text>();
        GameFonts.Configure(
            text,
            TextAnchor.MiddleCenter,
            12
        );
        (textGameObject.transform as RectTransform).sizeDelta = new Vector2(250, 20);
        text.text = "Create Character";

        GameObjectUtils.SetScale(createButtonObj, 1f, 1f, 0f);
        selections.Add(createButtonObj);
        BuyCharacterSlotButton.transform.position = new Vector2(selections.Last().transform.position.x, selections.Last().transform.position.y - moveAmount);
    }

    /// <summary>
    /// Stores the chosen id in the static CameraScript.CharacterId before the scene loads, and runs
    /// the coroutine on Controller rather than on this component.
    /// </summary>
    private void OnSelection(ushort id)
    {
        CameraScript.CharacterId = id;
        Controller.StartCoroutine(this.LoadGame());
    }

    private IEnumerator LoadGame()
    {
        Controller.SwipeRightTo(Controller.BlankCanvas);
        // Lowers the stars' child UI alpha by 7.5 per frame until the Stars image is fully
        // transparent, then waits for the swipe to finish before loading.
        while (Controller.Stars.color.a > 0)
        {
            yield return null;
            Utils.ChangeChildrenUIAlpha(Controller.Stars.gameObject, -7.5f);
        }

        while (Controller.Moving)
            yield return null;

        // Yielding the async operation resumes the coroutine only after the scene has loaded.
        yield return SceneManager.LoadSceneAsync("GameWorld");
    }

    public void OnEditor()
    {
        SceneManager.LoadScene("Editor");
    }

    public void OnSlotPurchase()
    {
        // Checked only against the displayed silver. With less than 1000 the price turns red and
        // no request is sent.
        if (silverDisplay.GetAmount() < 1000)
        {
            buySlotSilverDisplay.SetTextColor(Color.red);
            ErrorText.text = "Insufficient Silver";
            return;
        }

        StartCoroutine(this.BuySlot());
    }

    private IEnumerator BuySlot()
    {
        // Sends the stored credentials as query parameters, escaped, with null replaced by an
        // empty string.
        UnityWebRequest request = UnityWebRequest.Get("http://" + CameraScript.IP + ":3000/account/purchaseCharSlot?username=" + UnityWebRequest.EscapeURL(CameraScript.Username ?? string.Empty) + "&password=" + UnityWebRequest.EscapeURL(CameraScript.Password ?? string.Empty));
        yield return request.SendWebRequest();

        // Failures tint this object's own Image red and show the message in ErrorText.
        if (request.isNetworkError || request.isHttpError)
        {
            this.gameObject.GetComponent<Image>().color = Color.red;
            ErrorText.text = request.error;
        }
        else if (request.downloadHandler.text.Contains("<Error>"))
        {
            // Strips the Error tags so only the inner message text is shown.
            string err = request.downloadHandler.text.Replace("<Error>", string.Empty);
            err = err.Replace("</Error>", string.Empty);
            this.gameObject.GetComponent<Image>().color = Color.red;
            ErrorText.text = err;
        }
        else if (request.downloadHandler.text.Contains("Success"))
        {
            // Raises the limit and adds the new slot's create row at index maxChars-1, 93 units
            // below the last row. The buy button then moves 93 below that row.
            maxChars++;
            AddCreateButton(maxChars - 1, 93f);
        }
        else
        {
            this.gameObject.GetComponent<Image>().color = Color.red;
            ErrorText.text = "An unknown error has occurred...";
        }
    }
}
