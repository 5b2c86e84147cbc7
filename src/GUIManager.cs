/*
 * Keeps a list of every GUIComponent in the scene, sorted by focusOrder, and a static currentFocus
 * index into it. Each component's uuid is its list index, so hover can pass its uuid straight to
 * SetFocus. With operateSolo, Start gathers the components, starts each one and focuses the first
 * active one. MoveFocus steps from the focused entry to the nearest active one in the given
 * direction.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIManager : MonoBehaviour
{

    public static GUIManager instance;

    [System.NonSerialized]
    public List<GUIComponent> components = new List<GUIComponent>();

    public bool operateSolo = false;

    /// <summary>
    /// Stays -1 until a component is focused; it is static, so all instances share it.
    /// </summary>
    protected static int currentFocus = -1;

    static TouchpadInput tpInput;

    void Awake()
    {
        instance = FindObjectOfType(typeof(GUIManager)) as GUIManager;
    }

    void Start()
    {
        if (!SaveManager.initialized)
        {
            SaveManager.init();
        }

        instance = FindObjectOfType(typeof(GUIManager)) as GUIManager;

        
        if (operateSolo)
        {
            CollectComponents();
            foreach (GUIComponent item in components)
            {
                item.OnStart();
            }

            RefreshFocus();
        }
    }

    /// <summary>
    /// Focuses the first component whose GameObject is active; if none is active, index 0 is still
    /// chosen.
    /// </summary>
    public static void RefreshFocus()
    {
        int firstActive = 0;
        for (int i = 0; i < instance.components.Count; i++)
        {
            if (instance.components[i].gameObject.activeInHierarchy)
            {
                firstActive = i;
                break;
            }
        }

        if (currentFocus != -1)
        {
            if(currentFocus >= instance.components.Count)
                instance = FindObjectOfType(typeof(GUIManager)) as GUIManager;
            else
                instance.components[currentFocus].hasFocus = false;
        }
        // The new index is stored and hasFocus is set on it.
        currentFocus = firstActive;
        if (currentFocus < instance.components.Count)
            instance.components[currentFocus].hasFocus = true;
    }

    public static void MoveFocus(int dir)
    {
        // Starts one step from the focus and clamps into range. With 5 components and focus on
        // index 4, moving forward checks only index 4 and stays there.
        int startIndex = currentFocus == -1 ? 0 : Mathf.Clamp(dir < 0 ? currentFocus - 1 : currentFocus + 1, 0, instance.components.Count - 1);
        if (dir < 0)
        {
            for (int i = startIndex; i >= 0; i--)
            {
                if (instance.components[i].gameObject.activeInHierarchy)
                {
                    SetFocus(i);
                    break;
                }
            }
        }
        else
        {
            for (int i = startIndex; i < instance.components.Count; i++)
            {
                if (instance.components[i].gameObject.activeInHierarchy)
                {
                    SetFocus(i);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Out-of-range indexes are ignored; the old holder loses focus before the new one gains it.
    /// </summary>
    public static void SetFocus(int index)
    {
        if (index >= 0 && index < instance.components.Count)
        {
            instance.components[currentFocus].hasFocus = false;
            currentFocus = index;
            instance.components[currentFocus].hasFocus = true;
        }
    }


    public static void CollectComponents()
    {
        GUIComponent[] all = FindObjectsOfType(typeof(GUIComponent)) as GUIComponent[];
        foreach (GUIComponent item in all)
        {
            instance.components.Add(item);
        }
        GUIComponentComparer comparer = new GUIComponentComparer();
        instance.components.Sort(comparer);
        // Init hands out indexes after sorting, so each uuid matches its list position.
        for (int i = 0; i < instance.components.Count; i++)
        {
            instance.components[i].Init(i);
        }

        RefreshFocus();
    }

}
