/*
 * Keeps the shared Keys.keyList bindings in step with stored SteamPlayerPrefs strings and the
 * default lists. updateCustomKeys clears keyList and rebuilds customKeys. It first loads the
 * keyboard bindings, then the controller bindings for the type stored under "ControllerType",
 * which defaults to Xbox. setKey only edits customKeys, and checkDuplicateKey only inspects them.
 * saveKeysToFile writes customKeys back to prefs and reloads keyList from them. A keybind string
 * is underscore-separated: the first part is the device ("Keyboard" or a controller type), and the
 * second is the kind ("Key", "Button" or "Axis").
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class CustomKeybinds : MonoBehaviour
{
    [Serializable]
    public class defaultKeyPair
    {
        public Keys.KeyEnum action;
        public string keybind;
    }

    /// <summary>
    /// Default binding lists, one per device type; updateCustomKeys uses one only when no stored
    /// string exists for that device.
    /// </summary>
    public List<defaultKeyPair> defaultKeys;
    public List<defaultKeyPair> defaultXboxKeys;
    public List<defaultKeyPair> defaultPS4Keys;
    public List<defaultKeyPair> defaultArcadeKeys;
    /// <summary>
    /// Input names scanned by checkXboxKeys; each must start with a controller type and an
    /// underscore, such as "PS4_...".
    /// </summary>
    public List<string> availableControllerButtons;
    /// <summary>
    /// Working copy of the current bindings, filled by resetToOringialCustomKeys, edited by setKey
    /// and persisted by saveKeysToFile.
    /// </summary>
    private List<defaultKeyPair> customKeys;

    private void Awake()
    {
        updateCustomKeys();
    }

    /// <summary>
    /// Appends each pair's keybind to its action's list, creating the list the first time that
    /// action appears, so one action can hold several bindings. Nothing is removed or deduplicated
    /// here; for example, two pairs for the same action with different keybinds leave a list of two
    /// strings.
    /// </summary>
    private void setKeys(List<defaultKeyPair> newKeys)
    {
        //Apply Default Keyboard/Controller keys to list
        foreach (defaultKeyPair entry in newKeys)
        {
            if (!Keys.keyList.ContainsKey(entry.action))
            {
                Keys.keyList.Add(entry.action, new List<string>());
            }
            Keys.keyList[entry.action].Add(entry.keybind);
        }
    }

    /// <summary>
    /// Applies the keys from the Keys.keyList variable
    /// This is used to refresh the keyList after we add or remove a custom keybind
    /// </summary>
    public void updateCustomKeys()
    {
        //Clear Current Keys
        Keys.keyList.Clear();
        // A fresh list is needed because resetToOringialCustomKeys only appends to it, so reusing
        // the old list would pile up entries on every refresh.
        customKeys = new List<defaultKeyPair>();
        //Reset to Keyboard keys
        resetToOringialCustomKeys("Keyboard", defaultKeys);
        //Reset to Controller keys
        string controller = SteamPlayerPrefs.GetString("ControllerType", "Xbox");
        // Any other ControllerType value loads no controller bindings, so only the keyboard ones
        // are active.
        if (controller == "Xbox")
        {
            resetToOringialCustomKeys(controller, defaultXboxKeys);
        }
        else if (controller == "PS4")
        {
            resetToOringialCustomKeys(controller, defaultPS4Keys);
        }


        else if (controller == "XboxArcade")
        {
            resetToOringialCustomKeys(controller, defaultArcadeKeys);
        }
    }

    /// <summary>
    /// Save the keys to a playerpref variable
    /// </summary>
    public void saveKeysToFile()
    {
        // With no customKeys, nothing is written and only the pending prefs are saved.
        if (customKeys.Count > 0)
        {
            string keyBoardString = string.Empty;
            string controllerString = string.Empty;
            string type = string.Empty;
            foreach (defaultKeyPair key in customKeys)
            {
                // The text before the first underscore decides the target string, so
                // "Keyboard_Key_X" for action accept appends "accept:Keyboard_Key_X," to the
                // keyboard string. Every other prefix goes to the controller string.
                type = key.keybind.Split(new char[] { '_' })[0];
                //If the current keybind is a keyboard key
                if (type == "Keyboard")
                {
                    keyBoardString += key.action.ToString() + ':' + key.keybind + ",";
                }
                //If the current keybidn is a controller key
                else
                {
                    controllerString += key.action.ToString() + ':' + key.keybind + ",";
                }
            }
            keyBoardString.Remove(keyBoardString.LastIndexOf(','));
            controllerString.Remove(controllerString.LastIndexOf(','));
            //Save the keys to a playerpref
            SteamPlayerPrefs.SetString("Keyboard", keyBoardString);
            // The controller string is stored under the current controller type's own key, leaving
            // other types' saved bindings untouched.
            string ctype = SteamPlayerPrefs.GetString("ControllerType", "Xbox");
            if (ctype == "Xbox")
            {
                SteamPlayerPrefs.SetString("Xbox", controllerString);
            }
            else if (ctype == "PS4")
            {
                SteamPlayerPrefs.SetString("PS4", controllerString);
            }
            else if (ctype == "XboxArcade")
            {
                SteamPlayerPrefs.SetString("XboxArcade", controllerString);
            }
            //Clear Current Keys
            Keys.keyList.Clear();
            // keyList is rebuilt from customKeys so that runtime input matches what was just
            // saved.
            setKeys(customKeys);
        }
        //Save all playerpref settings
        SteamPlayerPrefs.Save();
    }

    /// <summary>
    /// Resets the keybindings to Default config
    /// Does not save to playerpref, only changes runtime keys
    /// </summary>
    public void resetToDefaultKeys()
    {
        string controller = SteamPlayerPrefs.GetString("ControllerType", "Xbox");
        //Clear Current Keys
        Keys.keyList.Clear();
        // With the stored strings deleted below, the updateCustomKeys call at the end finds no
        // prefs. It clears keyList again and reloads the defaults into both keyList and
        // customKeys.
        setKeys(defaultKeys);
        //Delete Playerpref
        SteamPlayerPrefs.DeleteKey("Keyboard");
        //Reset to Controller keys
        if (controller == "Xbox")
        {
            setKeys(defaultXboxKeys);
            SteamPlayerPrefs.DeleteKey("Xbox");
        }
        else if (controller == "PS4")
        {
            setKeys(defaultPS4Keys);
            SteamPlayerPrefs.DeleteKey("PS4");
        }
        else if (controller == "XboxArcade")
        {
            setKeys(defaultArcadeKeys);
            SteamPlayerPrefs.DeleteKey("XboxArcade");
        }
        customKeys.Clear();
        updateCustomKeys();
    }

    /// <summary>
    /// Loads one device's bindings into both keyList and customKeys, from the stored string named
    /// prefString if there is one, otherwise from typeKeys.
    /// </summary>
    public void resetToOringialCustomKeys(string prefString, List<defaultKeyPair> typeKeys)
    {
        // "None" marks a missing pref.
        string tempKeys = SteamPlayerPrefs.GetString(prefString, "None");
        //If the string returns blank, apply the default for save with no changes
        if (tempKeys == "None")
        {
            // Defaults are copied into new pair objects because setKey changes keybinds in place,
            // and sharing the objects would also change the serialized default lists.
            setKeys(typeKeys);
            foreach (defaultKeyPair pair in typeKeys)
            {

                defaultKeyPair kp = new defaultKeyPair();
                kp.action = pair.action;
                kp.keybind = pair.keybind;
                customKeys.Add(kp);
            }

        }
        else
        {
            // A trailing comma yields an empty last piece, which the loop skips.
            List<string> tempList = new List<string>(tempKeys.Split(','));
            foreach (string key in tempList)
            {
                if (key == String.Empty)
                {
                    //Do nothing
                }
                else
                {
                    defaultKeyPair kp = new defaultKeyPair();
                    // The text before the colon must be a KeyEnum name, or Enum.Parse throws; a
                    // piece with no colon throws on the [1] index below.
                    kp.action = (Keys.KeyEnum)Enum.Parse(typeof(Keys.KeyEnum), key.Split(new char[] { ':' })[0]);
                    kp.keybind = key.Split(new char[] { ':' })[1];
                    customKeys.Add(kp);
                }
            }
            // Passes the whole of customKeys, including entries added by earlier calls in the same
            // refresh.
            setKeys(customKeys);
        }
    }

    /// <summary>
    /// Rebinds the first pair for the action whose second segment matches the requested kind: "Key"
    /// for keyboard, "Button" for controlType.Xbox. With ControllerType "PS4" and newKeyBind "A",
    /// that gives "PS4_Button_A". Axis bindings are never matched. Only customKeys changes until
    /// saveKeysToFile runs.
    /// </summary>
    public void setKey(KeybindButton.controlType keybindType, Keys.KeyEnum action, string newKeyBind)
    {
        string controller = SteamPlayerPrefs.GetString("ControllerType", "Xbox");
        foreach (defaultKeyPair keyPair in customKeys)
        {
            if (keyPair.action == action && keyPair.keybind.Split(new char[] { '_' })[1] == "Key" && keybindType == KeybindButton.controlType.Keyboard)
            {
                keyPair.keybind = "Keyboard_Key_" + newKeyBind;
                break;
            }
            else if (keyPair.action == action && keyPair.keybind.Split(new char[] { '_' })[1] == "Button" && keybindType == KeybindButton.controlType.Xbox)
            {
                keyPair.keybind = controller + "_Button_" + newKeyBind;
                break;
            }
        }
    }

    /// <summary>
    /// Returns true as soon as one keybind string appears twice among the checked pairs. For
    /// example, two actions both bound to "Keyboard_Key_Q" return true. The listed axis bindings
    /// and the accept, action, back and start actions are left out of the check.
    /// </summary>
    public bool checkDuplicateKey()
    {
        var keys = new HashSet<string>();
        foreach (defaultKeyPair keyPair in customKeys)
        {
            if (keyPair.keybind != "PS4_Axis_LAHorizontal" &&
                keyPair.keybind != "PS4_Axis_LAVertical" &&
                keyPair.keybind != "PS4_Axis_DPHorizontal" &&
                keyPair.keybind != "PS4_Axis_DPVertical" &&
                keyPair.keybind != "Xbox_Axis_LAHorizontal" &&
                keyPair.keybind != "Xbox_Axis_LAVertical" &&
                keyPair.keybind != "Xbox_Axis_DPHorizontal" &&
                keyPair.keybind != "Xbox_Axis_DPVertical" &&
                keyPair.action != Keys.KeyEnum.accept &&
                keyPair.action != Keys.KeyEnum.action &&
                keyPair.action != Keys.KeyEnum.back &&
                keyPair.action != Keys.KeyEnum.start)
            if (!keys.Add(keyPair.keybind))
                return true;
        }
        return false;
    }
    
    /// <summary>
    /// Method that will check all xbox buttons and
    /// Returns the first found button from the list of available buttons for xbox
    /// </summary>
    /// <returns></returns>
    public string checkXboxKeys()
    {
        // Stays empty if no matching input is active, which is what the method returns then.
        string resultString = string.Empty;
        string config = SteamPlayerPrefs.GetString("ControllerType", "Xbox");
        string header = string.Empty;
        foreach (string button in availableControllerButtons)
        {
            header = button.Split(new char[] { '_' })[0];
            if (config == header)
            {
                // Only a positive axis value counts, so pushing an axis the negative way is not
                // reported.
                if (Input.GetButton(button) || Input.GetAxis(button) > 0)
                {

                    resultString = button;
                    break;
                }
            }
        }
        return resultString;
    }  
}
