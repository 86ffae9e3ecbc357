/*
 * Runs the title screen by sliding canvases sideways. MoveTo places the target canvas's "Movable"
 * children off to one side of their recorded origins. Update then shifts every canvas's movables
 * each frame until the target's first movable is back at its origin. The login, register, play and
 * logout handlers pick the target and store credentials in CameraScript and PlayerPrefs. Start
 * must run before any swipe, because it builds the canvas lookups and records the origins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public class TitleScreenController : MonoBehaviour
{
    public enum TitleScreenCanvas
    {
        Awaiting = 0,
        Login,
        LoggedOut,
        Register,
        CharacterSelect,
        CharacterCreation,
        Blank
    }

    public Canvas LoginCanvas, LoggedOutCanvas, RegisterCanvas, CharacterSelectCanvas, CharacterCreationCanvas, BlankCanvas;

    public Tilemap Stars;
    internal static EmbeddedData GameData;

    internal const float ANIMATION_SPEED = 7.5f;

    /// <summary>
    /// Set to true while the step in the current frame is larger than one unit.
    /// </summary>
    internal bool Moving;
    /// <summary>
    /// Holds the start positions of each canvas's movables, recorded once in
    /// GetComponentsInChildren order. MoveTo and GetAnchor depend on that same order.
    /// </summary>
    private readonly Dictionary<TitleScreenCanvas, List<Vector3>> ComponentOrigins = new Dictionary<TitleScreenCanvas, List<Vector3>>();

    private readonly Dictionary<Canvas, TitleScreenCanvas> canvasToEnum = new Dictionary<Canvas, TitleScreenCanvas>();

    private Dictionary<TitleScreenCanvas, Canvas> enumToCanvas;
    /// <summary>
    /// The side offset for an incoming canvas. It is read again from the current screen width on
    /// each use.
    /// </summary>
    private float SPAWN_DISTANCE => Screen.width + 200;

    /// <summary>
    /// Awaiting means no slide is running, and Update returns at once.
    /// </summary>
    public TitleScreenCanvas MovingTo = TitleScreenCanvas.Awaiting;

    private void Start()
    {
        Dictionary<TitleScreenCanvas, Canvas> dictionary = new Dictionary<TitleScreenCanvas, Canvas>();
        dictionary.Add(TitleScreenCanvas.Login, LoginCanvas);
        dictionary.Add(TitleScreenCanvas.LoggedOut, LoggedOutCanvas);
        dictionary.Add(TitleScreenCanvas.Register, RegisterCanvas);
        dictionary.Add(TitleScreenCanvas.CharacterSelect, CharacterSelectCanvas);
        dictionary.Add(TitleScreenCanvas.CharacterCreation, CharacterCreationCanvas);
        dictionary.Add(TitleScreenCanvas.Blank, BlankCanvas);
        enumToCanvas = dictionary;

        // Every canvas is made active first, because GetComponentsInChildren skips inactive
        // objects and their origins would otherwise be missed.
        SetActive(true);

        foreach (KeyValuePair<TitleScreenCanvas, Canvas> entry in enumToCanvas)
        {
            canvasToEnum.Add(entry.Value, entry.Key);
            ComponentOrigins.Add(entry.Key, GetMovables(entry.Value).ToList().ConvertAll(x => x.position));
        }

        // Every canvas except the logged-out one is then hidden.
        SetActive(false, LoggedOutCanvas);
    }

    private void Update()
    {
        if (MovingTo == TitleScreenCanvas.Awaiting)
            return;

        float toTravel = GetMovables(enumToCanvas[MovingTo]).First().position.x - GetAnchor(MovingTo).x;
        // Each frame covers ANIMATION_SPEED * deltaTime of the remaining gap, which gives an
        // easing curve. For example, a gap of 100 at 60 fps moves 100 * 7.5 / 60 = 12.5.
        float toMove = -toTravel * ANIMATION_SPEED * Time.deltaTime;
        Moving = Math.Abs(toMove) > 1f;
        // All canvases move by the same amount, so the visible canvas slides out as the target
        // slides in.
        GetAllMovables().ForEach(delegate (Transform transform)
        {
            transform.Translate(toMove, 0f, 0f);
        });

        // Once within one unit, the slide stops without snapping. SetActive then hides every
        // canvas except the target.
        if (Math.Abs(GetMovables(enumToCanvas[MovingTo]).First().position.x - GetAnchor(MovingTo).x) < 1f)
        {
            SetActive(false, enumToCanvas[MovingTo]);
            MovingTo = TitleScreenCanvas.Awaiting;
        }
    }

    public void OnLoginComplete(string username, string password, bool save)
    {
        CameraScript.Username = username;
        CameraScript.Password = password;
        // Without save, the stored credentials are blanked, so OnPlay opens the login canvas
        // instead of logging in automatically.
        if (save)
        {
            PlayerPrefs.SetString("validUsername", username);
            PlayerPrefs.SetString("validPassword", password);
        }
        else
        {
            PlayerPrefs.SetString("validUsername", string.Empty);
            PlayerPrefs.SetString("validPassword", string.Empty);
        }

        SwipeRightTo(CharacterSelectCanvas);
    }

    public void OnRegisterComplete(string username, string password)
    {
        // The login form is filled in ahead of time with the new account's credentials.
        SwipeRightTo(LoginCanvas);
        LoginHandler loginHandler = LoginCanvas.GetComponentInChildren<LoginHandler>();
        loginHandler.UsernameField.text = username;
        loginHandler.PasswordField.text = password;
    }

    public void OnPlay()
    {
        // A stored username starts an automatic login request; the callback handed to it swipes to
        // the login canvas.
        if (!Utils.IsNullOrWhiteSpace(PlayerPrefs.GetString("validUsername", string.Empty)))
        {
            LoginHandler loginHandler = LoginCanvas.GetComponentInChildren<LoginHandler>(true);
            StartCoroutine(loginHandler.SendLoginRequest(PlayerPrefs.GetString("validUsername"), PlayerPrefs.GetString("validPassword"), delegate
            {
                SwipeRightTo(LoginCanvas);
            }));
        }
        else
        {
            SwipeRightTo(LoginCanvas);
        }
    }

    public void Logout()
    {
        CameraScript.Username = string.Empty;
        CameraScript.Password = string.Empty;
        PlayerPrefs.SetString("validUsername", string.Empty);
        PlayerPrefs.SetString("validPassword", string.Empty);
        SwipeLeftTo(LoggedOutCanvas);
    }

    public void SwipeLeftTo(Canvas canvas)
    {
        MoveTo(canvas, -1);
    }

    public void SwipeRightTo(Canvas canvas)
    {
        MoveTo(canvas, 1);
    }

    private void MoveTo(Canvas canvas, int dir)
    {
        // A canvas not registered in Start throws KeyNotFoundException.
        TitleScreenCanvas titleScreenCanvas = canvasToEnum[canvas];
        canvas.gameObject.SetActive(true);
        MovingTo = titleScreenCanvas;
        List<Vector3> origins = ComponentOrigins[titleScreenCanvas];
        Transform[] movables = GetMovables(canvas).ToArray();
        // Movables are paired with origins by index. A dir of -1 places them to the left and +1 to
        // the right, and Update slides them back.
        for (int i = 0; i < origins.Count; i++)
        {
            movables[i].position = new Vector2(origins[i].x + dir * SPAWN_DISTANCE, origins[i].y);
        }
    }

    private List<Transform> GetAllMovables()
    {
        List<Transform> list = new List<Transform>();
        foreach (Canvas value in enumToCanvas.Values)
        {
            foreach (Transform item in GetMovables(value))
            {
                list.Add(item);
            }
        }

        return list;
    }

    /// <summary>
    /// Only transforms tagged "Movable" are returned, inactive ones excluded, so the canvas must be
    /// active.
    /// </summary>
    private static IEnumerable<Transform> GetMovables(Canvas canvas)
    {
        return from child in canvas.GetComponentsInChildren<Transform>()
               where child.tag == "Movable"
               select child;
    }

    private Vector2 GetAnchor(TitleScreenCanvas canvas)
    {
        // The anchor is the origin of the canvas's first movable, which is the same transform that
        // Update measures.
        return ComponentOrigins[canvas].First();
    }

    /// <summary>
    /// Changes every registered canvas except ignore; when ignore is null, all of them change.
    /// </summary>
    private void SetActive(bool active, Canvas ignore = null)
    {
        foreach (Canvas item in enumToCanvas.Values.Where((Canvas canvas) => canvas != ignore))
        {
            item.gameObject.SetActive(active);
        }
    }
}
