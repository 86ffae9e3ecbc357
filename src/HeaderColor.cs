/*
 * Fades a Text from white to GILGOR_PURPLE. Lerp clamps its factor at 1, so the fade is complete 1
 * / Speed seconds after Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeaderColor : MonoBehaviour {
    public float Speed;
    Text component;
    float startTime;

    void Start() {
        component = GetComponent<Text>();
        startTime = Time.time;
    }

    void Update() {
        component.color = Color.Lerp(Color.white, GameColors.GILGOR_PURPLE, (Time.time - startTime) * Speed);
    }
}
