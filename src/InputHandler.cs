/*
 * Routes each frame's keyboard and mouse input by the static Focus type. Map means gameplay,
 * RecentChatHandler means typing in chat, InventoryDisplay means the inventory is open, and
 * LoadingHandler is the starting value. A single instance is created through Initialize, and Tick
 * does nothing until the map has a player. EnterChat and ExitChat switch focus and show or hide
 * the chat objects. The static movement and rotation getters return 0 unless focus is Map.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Networking;

sealed class InputHandler
{
    internal static InputHandler GetInstance;
    /// <summary>
    /// The static readonly initializer looks up the scene object once for the class, not once per
    /// instance.
    /// </summary>
    internal static readonly GameObject GameChat = GameObject.Find("GameChat");

    /// <summary>
    /// Starting at LoadingHandler means neither the gameplay branch nor chat sending runs until
    /// focus changes.
    /// </summary>
    internal static Type Focus = typeof(LoadingHandler);

    private readonly GameManager manager;

    private float shotCooldown;

    /// <summary>
    /// After the first call, the existing instance is returned and the manager argument is ignored.
    /// </summary>
    internal static InputHandler Initialize(GameManager manager)
    {
        if (GetInstance == null)
        {
            GetInstance = new InputHandler(manager);
        }

        return GetInstance;
    }

    /// <summary>
    /// Instance field initializers run before the constructor body, so chatInput is already set
    /// when the constructor uses it.
    /// </summary>
    private readonly GameObject chatInput = GameObject.Find("ChatInput");

    private InputHandler(GameManager manager)
    {
        this.manager = manager;
        // Chat objects start hidden unless focus already is chat.
        chatInput.SetActive(Focus == typeof(RecentChatHandler));
        GameChat.SetActive(Focus == typeof(RecentChatHandler));
    }

    internal void Tick()
    {
        if (manager.Map.Player == null)
        {
            return;
        }
        if (Focus == typeof(Map))
        {
            // The options key and the inventory key return early, which skips everything else this
            // frame, including the shot cooldown countdown.
            if (Input.GetKeyDown(KeyCode.O))
            {
                OptionsHandler.Toggle();
                return;
            }

            if (Input.GetKeyDown(OptionsHandler.GetKeyCode("invToggleKey")))
            {
                InventoryDisplay.Toggle();
                return;
            }

            if (Input.GetAxis("Mouse ScrollWheel") != 0)
            {
                // Scrolling up makes the axis positive and lowers the distance. For example, axis
                // 0.1 at deltaTime 0.02 subtracts 0.1 × 0.02 × 2000 = 4. The result is clamped to
                // the range 5 to 250.
                CameraScript.MiniMapViewDistance = Mathf.Clamp(CameraScript.MiniMapViewDistance - Time.deltaTime * Input.GetAxis("Mouse ScrollWheel") * 2000, 5, 250);
            }

            if (Input.GetKeyDown(OptionsHandler.GetKeyCode("escapeKey")))
            {
                CameraScript.CurrentNetwork.SendMessage(new Escape());
            }

            if (Input.GetKeyDown(KeyCode.Slash))
            {
                EnterChat("/");
            }

            if (Input.GetKeyDown(KeyCode.Z))
            {
                CameraScript.PlayerMovement.ResetRotation();
            }

            if (Input.GetKeyDown(KeyCode.X))
            {
                OptionsHandler.ToggleOption("cameraOffset");
            }

            // shotCooldown is in milliseconds. It is reset only when Shoot returns true, and while
            // the button is held with cooldown left, the else branch keeps counting down.
            if (Input.GetKey(KeyCode.Mouse0) && shotCooldown <= 0)
            {
                // Aims from the player toward the mouse in world space. With the mouse directly to
                // the right, dx = -1 and dy = 0, so Atan2 gives -π/2; negating and subtracting π/2
                // gives 0. With the mouse directly above, the result is -3π/2, which points the
                // same way as π/2.
                double angle = -Mathf.Atan2(manager.Map.Player.RenderedPosition.X - CameraScript.self.ScreenToWorldPoint(Input.mousePosition).x, manager.Map.Player.RenderedPosition.Y - CameraScript.self.ScreenToWorldPoint(Input.mousePosition).y) - (Math.PI / 2);
                if (manager.Map.Player.Shoot((float)angle))
                    shotCooldown = StatUtils.GetShootCooldown(manager.Map.Player, manager.Map.Player.Inventory[0]);
            }
            else
                shotCooldown -= Time.deltaTime * 1000;

            if (Input.GetKeyDown(OptionsHandler.GetKeyCode("HPBarToggleKey")))
            {
                OptionsHandler.ToggleOption("drawHPBars");
            }
        }
        else if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape closes chat or the inventory. ExitChat sets focus to Map, so the inventory
            // check below cannot also fire in the same frame.
            if (Focus == typeof(RecentChatHandler))
            {
                ExitChat();
            }
            if (Focus == typeof(InventoryDisplay))
                InventoryDisplay.Toggle();
        }

        // The chat key is checked whatever the focus. From Map it opens chat; from chat it sends
        // any non-blank text and then closes chat.
        if (Input.GetKeyDown(OptionsHandler.GetKeyCode("chatKey")))
        {
            if (Focus == typeof(Map))
            {
                EnterChat();
            }
            else if (Focus == typeof(RecentChatHandler))
            {
                if (!Utils.IsNullOrWhiteSpace(chatInput.GetComponent<InputField>().text))
                {

                    CameraScript.CurrentNetwork.SendMessage(new PlayerText
                    {
                        Text = chatInput.GetComponent<InputField>().text
                    });
                }
                ExitChat();
            }
        }

    }

    /// <summary>
    /// The full chat window replaces the recent-chat view while typing.
    /// </summary>
    internal void EnterChat(string startChars = "")
    {
        Focus = typeof(RecentChatHandler);
        chatInput.SetActive(true);
        GameChat.SetActive(true);
        RecentChatHandler.SetActive(false);

        chatInput.GetComponent<InputField>().ActivateInputField();
        chatInput.GetComponent<InputField>().Select();
        GameChat.GetComponentInChildren<Scrollbar>(true).value = 0;
        chatInput.GetComponent<InputField>().text = startChars;
        // When text is prefilled, such as "/", the caret is moved to its end one frame after the
        // field is activated.
        if (!Utils.IsNullOrWhiteSpace(startChars))
            chatInput.GetComponent<InputField>().StartCoroutine(FixText());
    }

    private IEnumerator FixText()
    {
        yield return null;
        chatInput.GetComponent<InputField>().MoveTextEnd(false);
    }

    /// <summary>
    /// Clearing the text here means the next EnterChat starts from empty unless start characters
    /// are given.
    /// </summary>
    private void ExitChat()
    {
        Focus = typeof(Map);
        chatInput.SetActive(false);
        GameChat.SetActive(false);
        RecentChatHandler.SetActive(true);
        chatInput.GetComponent<InputField>().text = string.Empty;
    }

    internal static float GetHorizontalMovement()
    {
        if (Focus != typeof(Map))
        {
            return 0;
        }

        return Input.GetAxisRaw("Horizontal");
    }

    internal static float GetVerticalMovement()
    {
        if (Focus != typeof(Map))
        {
            return 0;
        }

        return Input.GetAxisRaw("Vertical");
    }

    /// <summary>
    /// These flags track whether the rotate-left and rotate-right keys are held, updated from key
    /// down and key up events.
    /// </summary>
    private static bool qDown;
    private static bool eDown;

    internal static float GetRotationDirection()
    {
        var rotateLeftKey = OptionsHandler.GetKeyCode("rotLeftKey");

        if (Input.GetKeyDown(rotateLeftKey))
            qDown = true;
        else if (Input.GetKeyUp(rotateLeftKey))
            qDown = false;

        var rotateRightKey = OptionsHandler.GetKeyCode("rotRightKey");

        if (Input.GetKeyDown(rotateRightKey))
            eDown = true;
        else if (Input.GetKeyUp(rotateRightKey))
            eDown = false;

        // Key changes are tracked whatever has focus, so a key released in chat or the inventory
        // stops the rotation.
        if (Focus != typeof(Map))
            return 0;

        // Both keys held or neither gives 0, left only gives 1, and right only gives -1.
        return (qDown && eDown) || (!qDown && !eDown) ? 0 : (qDown ? 1 : -1);
    }
}
