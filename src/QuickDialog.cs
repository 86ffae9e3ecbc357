using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Dialog Box that pops up when interacting with some entities, displays text, and gives a prompt
public sealed class QuickDialog : MonoBehaviour {
    public Button CloseButton;
    public Text HeaderText;
    public Button Button1;
    public TextMeshProUGUI Button1Text;
    public TextMeshProUGUI mainText;

    internal static QuickDialog GetInstance;

    private Dictionary<string, string> resultConversions = new Dictionary<string, string>();

    private void Start() {
        if (GetInstance == null) {
            GetInstance = this;
        } else {
            Debug.LogWarning("Only one QuickDialog should be active at once");
        }

        // This listener lives for the whole lifetime. Close only clears Button1.
        CloseButton.onClick.AddListener(() => Close());
        gameObject.SetActive(false);
    }

    private void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            Close();
        } else if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(OptionsHandler.GetKeyCode("interactKey"))) {
            // Return or the interact key acts like clicking the prompt button.
            Button1.onClick.Invoke();
        }
    }

    // Opens the dialog, sets the text, gives the callback on click to the prompt, and removes previous listeners on prompt to be safe
    internal void Open(string Header, string Dialog, string ButtonText, UnityEngine.Events.UnityAction callback, Dictionary<string, string> results) {
        InputHandler.Focus = typeof(QuickDialog);

        gameObject.SetActive(true);
        HeaderText.text = Header;
        mainText.text = Dialog;
        Button1Text.text = ButtonText;

        // OnResult uses whichever map the latest Open supplied.
        resultConversions = results;
        // Drops the callbacks from an earlier Open so they can't fire again.
        Button1.onClick.RemoveAllListeners();
        Button1.onClick.AddListener(callback);
        // Added after the callback, so the callback runs before closing starts.
        Button1.onClick.AddListener(() => Close());


        // Stops a running CloseAnimation, which would otherwise deactivate the dialog that was
        // just opened.
        StopAllCoroutines();
        StartCoroutine(OpenAnimation());
    }

    private IEnumerator OpenAnimation() {
        // Alpha follows scale/2+0.5, so 0.75 gives 0.875 and 1 gives fully opaque.
        GameObjectUtils.SetScale(gameObject, 0.75f, 0.75f, 0);
        while (gameObject.transform.localScale.x < 1) {
            yield return null;
            Utils.AnimateScale(gameObject, Vector3.one);
            Utils.SetUIAlpha(gameObject, gameObject.transform.localScale.x / 2 + 0.5f);
        }
    }

    private IEnumerator CloseAnimation() {
        // Input focus returns to Map as soon as closing starts, not when it ends.
        InputHandler.Focus = typeof(Map);
        while (gameObject.transform.localScale.x > 0.5f) {
            yield return null;
            Utils.AnimateScale(gameObject, Vector3.zero);
            // Alpha is scale*2-1, so it reaches 0 at scale 0.5, where the loop stops and the
            // object is deactivated.
            Utils.SetUIAlpha(gameObject, gameObject.transform.localScale.x * 2f - 1);
        }
        gameObject.SetActive(false);
    }

    // Operates similiar to Open but with an expected return message
    internal void OnResult(Networking.Result packet) {
        // The header is not set here, so it keeps the text from the last Open.
        InputHandler.Focus = typeof(QuickDialog);
        gameObject.SetActive(true);

        //Convert our response from an old message to our new one in the event we need to provide multiple "transitions"
        if (!resultConversions.TryGetValue(packet.Message, out string message))
            message = packet.Message;

        // Replies with no entry in the map are shown exactly as received.
        mainText.text = message;

        Button1Text.text = "Close";
        Button1.onClick.RemoveAllListeners();
        Button1.onClick.AddListener(() => Close());

        StopAllCoroutines();
        StartCoroutine(OpenAnimation());
    }

    private void Close() {
        // Update still runs during the close animation, so Return then triggers nothing.
        Button1.onClick.RemoveAllListeners();

        StopAllCoroutines();
        StartCoroutine(CloseAnimation());
    }
}
