/*
 * Runs one shared yes/no confirmation dialog through static state. A caller opens it with
 * showConfirmDialogMenu, which records the listener, the confirm and cancel method names and the
 * message, freezes the menu underneath, and creates the dialog from a Resources prefab or reuses
 * the live one. closeConfirmDialogMenu undoes every freeze and destroys the dialog, so each open
 * must be paired with one close.
 */
using System;
using UnityEngine;
using TMPro;

public class ConfirmDialogMenu : MonoBehaviour
{

	public static GameObject listenerObject;

	public static GameObject currentConfirmDialogInstance;

	public static string confirmMethod;

	public static string cancelMethod;

	public static ConfirmDialogMenu singleton;

	private static string showMessage;

	public static MenuSelection previousActiveMenu;

	public static GUIButton previousActiveButton;

	public static MonoBehaviour disabledMonobehaviour;

	public static bool dialogIsOpen;

	public static GameObject turnOffObj;

	public TextMeshPro messageTextLabel = null;

	public MenuSelection menuSelectionCom = null;
	public ConfirmDialogButton yesButton;
	public ConfirmDialogButton noButton;


	private static System.Collections.Generic.List<GUIButton> reEnableButtonsOnClose = new System.Collections.Generic.List<GUIButton>();

	/// <summary>
	/// Runs after the prefab has been created, so the message must already be in the static field
	/// by then; it then highlights the yes button first.
	/// </summary>
	private void Start()
	{
		this.messageTextLabel.text = showMessage;
		this.menuSelectionCom.UnhighlightExceptForButtonAndAnimate(this.yesButton);
	}




	public static void showConfirmDialogMenu(GameObject inListener, MenuSelection inPreviousMenu, string inConfirm, string inCancel, string inMessage)
	{
		ConfirmDialogMenu.showConfirmDialogMenu(inListener, inPreviousMenu, null, inConfirm, inCancel, inMessage);
	}

	/// <summary>
	/// Stores the button before delegating; closeConfirmDialogMenu re-enables and clears it, even
	/// if it was not in the menu's button list.
	/// </summary>
	public static void showConfirmDialogMenu(GameObject inListener, MenuSelection inPreviousMenu, string inConfirm, string inCancel, string inMessage, GUIButton inPreviousButton)
	{
        previousActiveButton = inPreviousButton;
        ConfirmDialogMenu.showConfirmDialogMenu(inListener, inPreviousMenu, inConfirm, inCancel, inMessage);
	}

	public static void showConfirmDialogMenu(GameObject inListener, MenuSelection inPreviousMenu, MonoBehaviour inDisableBehaviour, string inConfirm, string inCancel, string inMessage)
	{
		// While a scene fade runs the request is dropped, and nothing is stored or disabled.
		if (AutoFade.Fading)
		{
			return;
		}
		ConfirmDialogMenu.confirmMethod = inConfirm;
		ConfirmDialogMenu.cancelMethod = inCancel;
		ConfirmDialogMenu.listenerObject = inListener;
		ConfirmDialogMenu.showMessage = inMessage;
		ConfirmDialogMenu.previousActiveMenu = inPreviousMenu;
		ConfirmDialogMenu.disabledMonobehaviour = inDisableBehaviour;
		ConfirmDialogMenu.dialogIsOpen = true;

		turnOffObj = GameObject.Find("Menu - Pause/TurnOff");

		if (turnOffObj != null) {
			turnOffObj.SetActive(false);
		}

        if (disabledMonobehaviour != null) {
            disabledMonobehaviour.enabled = false;
        }

        // Only buttons enabled right now are recorded, so close re-enables those and leaves
        // already-disabled ones off. previousActiveMenu must not be null here.
        foreach (GUIButton button in previousActiveMenu.menuButtons) {
            if (button.enabled) {
                reEnableButtonsOnClose.Add(button);
                button.ignoreSuperback = true;
                button.enabled = false;
            }
        }
        previousActiveMenu.enabled = false;

        if (singleton == null) {
            // Reached on the first open or after the last instance was destroyed: a destroyed
            // Unity object compares equal to null, so close's DestroyImmediate makes the next open
            // create a fresh prefab. The buttons' OnStart is called by hand right after creation.
            currentConfirmDialogInstance = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("ConfirmDialogMenu"), Vector3.zero, Quaternion.identity);
            singleton = currentConfirmDialogInstance.GetComponent<ConfirmDialogMenu>();
            singleton.yesButton.OnStart();
            singleton.noButton.OnStart();
        }
        else {
            currentConfirmDialogInstance = singleton.gameObject;
        }

		// When the listener sits under the main camera, the dialog is parented there, 4 units in
		// front at 0.34 scale, so it moves with that camera.
		if (listenerObject.transform.root.tag == "MainCamera") {
			currentConfirmDialogInstance.transform.parent = listenerObject.transform.root;
			currentConfirmDialogInstance.transform.localPosition = new Vector3(0, 0, 4);
			currentConfirmDialogInstance.transform.localScale = new Vector3(0.34f, 0.34f, 1);
		}
	}

	public static void closeConfirmDialogMenu()
	{
        // Re-enables the menu before its field is cleared a few lines below.
        previousActiveMenu.enabled = true;

		ConfirmDialogMenu.confirmMethod = string.Empty;
		ConfirmDialogMenu.cancelMethod = string.Empty;
		ConfirmDialogMenu.listenerObject = null;
		ConfirmDialogMenu.showMessage = string.Empty;
		ConfirmDialogMenu.previousActiveMenu = null;

        if (previousActiveButton != null) {
            previousActiveButton.enabled = true;
            previousActiveButton.ignoreSuperback = false;
            previousActiveButton = null;
        }

        foreach (GUIButton button in reEnableButtonsOnClose) {
			button.enabled = true;
            button.ignoreSuperback = false;
        }
        if (disabledMonobehaviour != null)
		{
			disabledMonobehaviour.enabled = true;
			ConfirmDialogMenu.disabledMonobehaviour = null;
		}

        reEnableButtonsOnClose.Clear();

		if (turnOffObj != null) {
			turnOffObj.SetActive(true);
			turnOffObj = null;
		}

		ConfirmDialogMenu.dialogIsOpen = false;

		UnityEngine.Object.DestroyImmediate(currentConfirmDialogInstance);
		
	}
}
