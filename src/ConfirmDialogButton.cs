/*
 * Runs the confirm or cancel handler stored on ConfirmDialogMenu by sending its method name to the
 * stored listener with SendMessage.
 */
using UnityEngine;

public class ConfirmDialogButton : GUIButton
{
    public bool isConfirmButton;

    void Start()
    {
        ignoreSuperback = true;
    }

    public override void ApplyAction()
    {
        string method = isConfirmButton ? ConfirmDialogMenu.confirmMethod : ConfirmDialogMenu.cancelMethod;
        var listener = ConfirmDialogMenu.listenerObject;

        // The shared fields are cleared before the dialog closes and the message is sent, so a
        // handler that opens a new dialog keeps the values it sets.
        ConfirmDialogMenu.confirmMethod = string.Empty;
        ConfirmDialogMenu.cancelMethod = string.Empty;
        ConfirmDialogMenu.listenerObject = null;

        ConfirmDialogMenu.closeConfirmDialogMenu();

        // An empty or null method name sends nothing, and the dialog still closes.
        if (!string.IsNullOrEmpty(method))
        {
            listener.SendMessage(method);
        }
    }
}
