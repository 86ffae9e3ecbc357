/*
 * Sends a registration request for the entered username and password and reports the outcome
 * through this panel's Image color and an error label; on success it passes the credentials to the
 * title screen controller.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class RegisterHandler : MonoBehaviour {
    public InputField UsernameField;
    public InputField PasswordField;
    public Text ErrorText;

    public TitleScreenController Controller;
    
    public void OnRegisterRequest() {
        ErrorText.text = string.Empty;

        StartCoroutine(SendRegisterRequest());
    }

    void Update() {
        // While an error is shown the red color is kept; OnRegisterRequest clears the error so
        // this color update resumes.
        if (gameObject.GetComponent<Image>() == null || !string.IsNullOrEmpty(ErrorText.text))
            return;

        if (!Utils.IsNullOrWhiteSpace(UsernameField.text) && !Utils.IsNullOrWhiteSpace(PasswordField.text)) {
            gameObject.GetComponent<Image>().color = GameColors.ZENLENIX_PURPLE;
        } else {
            gameObject.GetComponent<Image>().color = Color.gray;
        }
    }

    IEnumerator SendRegisterRequest() {
        // The username is URL-escaped and the password is sent as a SHA-256 hash computed with the
        // upper-cased username as second argument.
        UnityWebRequest request = UnityWebRequest.Get("http://" + CameraScript.IP + ":3000/account/register?username=" + UnityWebRequest.EscapeURL(UsernameField.text) +
                                                      "&password=" + Utils.GetHashSha256(PasswordField.text, UsernameField.text.ToUpperInvariant()));
        yield return request.SendWebRequest();
        if (request.isNetworkError || request.isHttpError) {
            gameObject.GetComponent<Image>().color = Color.red;
            ErrorText.text = request.error;
        } else {
            // The <Error> check comes first, so a body holding both an error tag and Success
            // counts as an error.
            if (request.downloadHandler.text.Contains("<Error>")) {
                string error = request.downloadHandler.text.Replace("<Error>", string.Empty);
                error = error.Replace("</Error>", string.Empty);

                gameObject.GetComponent<Image>().color = Color.red;
                ErrorText.text = error;
            } else if (request.downloadHandler.text.Contains("Success")) {
                Controller.OnRegisterComplete(UsernameField.text, PasswordField.text);
            } else {
                gameObject.GetComponent<Image>().color = Color.red;
                ErrorText.text = "An unknown error has occurred...";
            }
        }
        request.Dispose();
    }
}
