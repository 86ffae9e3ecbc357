/*
 * Animates the class picker on the character creation canvas. Start records every child whose name
 * contains Button, along with its local position, and ButtonClicked chooses one and sets up the
 * detail panel. Each frame, Update animates toward either the expanded detail view or the plain
 * grid, depending on whether a class is selected. OnSelectionExit clears the selection so Update
 * animates back, OnCloseWindow stops Update altogether, and OnCreateClicked maps the selected
 * class to an object type and loads the game scene as a new character.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CreationHandler : MonoBehaviour
{
    public Text classDescription;
    public Button createCharacterButton;
    public Image equipmentBackground;
    public Button closeSelectionButton;
    public Button closeWindowButton;

    /// <summary>
    /// Keyed by GameObject name, so Start throws if two matching children share a name.
    /// ButtonClicked and Update look buttons up by that name.
    /// </summary>
    private readonly Dictionary<string, GameObject> buttons = new Dictionary<string, GameObject>();
    /// <summary>
    /// Original local positions, used to return each button to its place when the selection is
    /// cleared.
    /// </summary>
    private readonly Dictionary<string, Vector3> buttonPositions = new Dictionary<string, Vector3>();
    private Transform selected;
    /// <summary>
    /// Gates all animation in Update. ButtonClicked sets it and only OnCloseWindow clears it, so
    /// after OnSelectionExit the grid keeps animating back.
    /// </summary>
    private bool update;
    
    private void Start()
    {
        // GetComponentsInChildren includes this object's own transform and skips inactive
        // children.
        var children = GetComponentsInChildren<Transform>().Where(transform => transform.gameObject.name.Contains("Button"));
        foreach (var child in children)
        {
        	buttons.Add(child.gameObject.name, child.gameObject);
        	buttonPositions.Add(child.gameObject.name, child.transform.localPosition);
        }
    }

    private void Update()
    {
    	if (!update)
    		return;
        // Expanded view: the chosen button grows to 400x300 at the centre while the detail
        // elements fade in and slide into place around it.
        if (selected != null)
        {
            Utils.ChangeUIAlpha(this.closeWindowButton.gameObject, -7.5f, true);

            Utils.AnimateMoveLocal(selected, Vector2.zero);
            Utils.AnimateSizeDelta(selected, new Vector2(400, 300), 7.5f);

            Utils.AnimateMoveLocal(selected.GetComponentsInChildren<Image>().First(child => child.name == "Icon").transform, new Vector2(0, 105));
            Utils.AnimateMoveLocal(selected.GetComponentsInChildren<Text>().First(child => child.name == "ClassText").transform, new Vector2(0, 60));
            Utils.ChangeUIAlpha(classDescription, 7.5f, true);
            Utils.AnimateMoveLocal(classDescription, new Vector2(0, 30));

            Utils.ChangeUIAlpha(equipmentBackground, 7.5f, true);
            Utils.AnimateMoveLocal(equipmentBackground, new Vector2(0, -30));

            Utils.ChangeUIAlpha(closeSelectionButton.gameObject, 7.5f, true);
            Utils.AnimateMoveLocal(closeSelectionButton, new Vector2(175, 125));
            // The close and create buttons accept clicks only once their alpha is exactly 1, so
            // they can't be hit while still fading in.
            if (Utils.GetUIColor(closeSelectionButton).a == 1)
	            closeSelectionButton.GetComponent<Image>().raycastTarget = true;

            Utils.ChangeUIAlpha(createCharacterButton.gameObject, 7.5f);
            Utils.ChangeUIAlpha(createCharacterButton.GetComponentInChildren<Text>(), 7.5f);
            Utils.AnimateMoveLocal(createCharacterButton, new Vector2(0, -105));
            if (Utils.GetUIColor(createCharacterButton).a == 1)
	            createCharacterButton.GetComponent<Image>().raycastTarget = true;

        	// Every other class button fades out.
        	foreach (var subButton in buttons.Where(item => item.Key != selected.gameObject.name))
		        Utils.ChangeUIAlpha(subButton.Value, -7.5f, true);
        }
        else
        {
            // Collapsed view: the details fade out and lose raycasts at once, and each class
            // button fades back in at 150x150.
            Utils.ChangeUIAlpha(this.closeWindowButton.gameObject, 7.5f, true);

            Utils.ChangeUIAlpha(classDescription, -7.5f, true);
            Utils.ChangeUIAlpha(equipmentBackground, -7.5f, true);
            Utils.ChangeUIAlpha(closeSelectionButton.gameObject, -7.5f, true);
            Utils.AnimateMoveLocal(closeSelectionButton, Vector2.zero);
            closeSelectionButton.GetComponent<Image>().raycastTarget = false;
            Utils.ChangeUIAlpha(createCharacterButton.gameObject, -7.5f);
            Utils.ChangeUIAlpha(createCharacterButton.GetComponentInChildren<Text>(), -7.5f);
            createCharacterButton.GetComponent<Image>().raycastTarget = false;

	        foreach (var button in buttons)
	        {
		        Utils.ChangeUIAlpha(button.Value, 7.5f, true);
		        Utils.AnimateSizeDelta(button.Value, new Vector2(150, 150));
		        // Icon and text are moved back only while their button is still away from its
		        // recorded position.
		        if (button.Value.transform.localPosition != buttonPositions[button.Value.name])
		        {
			        Utils.AnimateMoveLocal(button.Value.transform, buttonPositions[button.Value.name]);
			        Utils.AnimateMoveLocal(button.Value.GetComponentsInChildren<Image>().First(child => child.name == "Icon").transform, new Vector2(0, 14.31f));
			        Utils.AnimateMoveLocal(button.Value.GetComponentsInChildren<Text>().First(child => child.name == "ClassText").transform, new Vector2(0, -40));
		        }
	        }
        }
    }

    public void ButtonClicked(string buttonName)
    {
	    // All class buttons stop taking clicks until OnSelectionExit re-enables them.
	    foreach (var button in buttons)
			button.Value.GetComponent<Button>().interactable = false;
	    selected = buttons[buttonName].transform;
	    Transform descriptionObj = classDescription.transform;
	    Transform createButtonObj = createCharacterButton.transform;
	    // The detail elements start at the chosen button's position, so they slide out from it as
	    // Update moves them to their targets.
	    equipmentBackground.transform.localPosition = closeSelectionButton.transform.localPosition = createButtonObj.localPosition = descriptionObj.localPosition = selected.localPosition;

	    // buttonName must be a key in both buttons and ClassData.CharacterDescriptions, or the
	    // lookup throws.
	    classDescription.text = ClassData.CharacterDescriptions[buttonName].Description;
	    // Includes inactive images. Among Simple images, only those named Ring, Artifact, or after
	    // the class's weapon or garment type stay active; the rest are hidden.
	    foreach(Image child in equipmentBackground.GetComponentsInChildren<Image>(true).Where(image => image.type == Image.Type.Simple))
	    	child.gameObject.SetActive(child.gameObject.name == "Ring" || child.gameObject.name == "Artifact" || child.gameObject.name == ClassData.CharacterDescriptions[buttonName].Weapon.ToString() || child.gameObject.name == ClassData.CharacterDescriptions[buttonName].Garment.ToString());
	    update = true;
	    closeWindowButton.interactable = false;
    }

    public void OnSelectionExit()
    {
	    selected = null;
	    closeWindowButton.interactable = true;
	    foreach (var button in buttons)
	    	button.Value.GetComponent<Button>().interactable = true;
    }

    public void OnCloseWindow()
    {
    	update = false;
    }

    public void OnCreateClicked()
    {
	    // Drops Button from the selected name to get the class key, so a button named XButton
	    // looks up X. This needs a selection, which exists only between ButtonClicked and
	    // OnSelectionExit.
	    CameraScript.CharacterId = TitleScreenController.GameData.id2type_object[selected.gameObject.name.Replace("Button", "")];
	    // Marks the load as a new character; the scene is then loaded synchronously.
	    CameraScript.newCharacter = true;
	    SceneManager.LoadScene("GameWorld");
    }
}
