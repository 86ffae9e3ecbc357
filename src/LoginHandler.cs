/*
 * Sends the typed username, and the value Utils.GetHashSha256 derives from the password and the
 * uppercased username, to the account verify endpoint. On failure it shows the error, clears the
 * password and logs out. On success it passes the returned XML to character selection and
 * completes login. A body containing "<Error>" counts as failure even when the HTTP request itself
 * succeeds.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class LoginHandler : MonoBehaviour {
    /// <summary>
    /// The UTF-8 byte order mark as a string, so a response that begins with it can have it
    /// stripped before XML parsing.
    /// </summary>
    static readonly string byteOrderMarkUtf8 = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());
    public InputField UsernameField;
    public InputField PasswordField;
    public Toggle RememberToggle;
    public Text ErrorText;

    public TitleScreenController Controller;

    public void OnLoginRequest() {
        ErrorText.text = string.Empty;
        gameObject.GetComponent<Image>().color = GameColors.GILGOR_PURPLE;

        StartCoroutine(SendLoginRequest(UsernameField.text, Utils.GetHashSha256(PasswordField.text, UsernameField.text.ToUpperInvariant()), null));
    }

    internal IEnumerator SendLoginRequest(string username, string password, UnityAction onFailure) {
        var request = UnityWebRequest.Get("http://" + CameraScript.IP + ":3000/account/verify?username=" + Uri.EscapeDataString(username ?? string.Empty) + "&password=" + Uri.EscapeDataString(password ?? string.Empty));

        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError) {
            OnError(request.error, onFailure);
        } else {
            if (request.downloadHandler.text.Contains("<Error>")) {
                // The shown message is the body with the Error tags removed.
                string error = request.downloadHandler.text.Replace("<Error>", string.Empty);
                error = error.Replace("</Error>", string.Empty);

                OnError(error, onFailure);
            } else {
                string xml = request.downloadHandler.text;
                if (request.downloadHandler.text.StartsWith(byteOrderMarkUtf8, StringComparison.Ordinal))
                    xml = request.downloadHandler.text.Remove(0, byteOrderMarkUtf8.Length);
                StringReader reader = new StringReader(xml);
                // DTDs are prohibited and no resolver is set, so the parser fetches no external
                // entities.
                XElement data = XElement.Load(XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));
                Controller.CharacterSelectCanvas.GetComponent<CharacterSelectionHandler>().OnXml(data);
                reader.Dispose();
                // The hashed value, not the typed password, is what gets passed on to be
                // remembered.
                Controller.OnLoginComplete(username, password, RememberToggle.isOn);
            }
        }
        // Reached on every path through the response, so the request is always disposed.
        request.Dispose();
    }

    void OnError(string errorText, UnityAction callback) {
        gameObject.GetComponent<Image>().color = Color.red;
        ErrorText.text = errorText;
        PasswordField.text = string.Empty;
        // The caller's failure callback runs only after the UI is reset and the session is logged
        // out.
        Controller.Logout();

        callback?.Invoke();
    }
}
