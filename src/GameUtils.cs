/*
 * Builds config file paths and switches NGUI buttons under a root Transform on or off by
 * GameObject name. Both toggle methods collect every UIImageButton and then every UIButton under
 * the root. Each button whose name is in the list, or every button if the list holds "All", gets
 * `active`; every other button gets the opposite. So one call turns the chosen buttons on and the
 * rest off. GetButtonByName searches image buttons before plain buttons and returns the first name
 * match.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public static class GameUtils
{
    /// <summary>
    /// Given a relative config path, returns the path to the config file.
    /// </summary>
    /// <param name="relativePath">Path of the config relative to the config folder.</param>
    public static string getConfigPath( string relativePath )
    {
        // The fixed folder prefix is joined with no separator handling: "Heroes/list.txt" gives
        // "BundleData/Config/Heroes/list.txt", and a leading slash in relativePath gives a double
        // slash.
        string output = string.Format( "BundleData/Config/{0}", relativePath );
        return output;
    }

    public static void EnableButtonsForTutorial(Transform root, string[] buttons, bool active)
    {
        // A null or empty list makes the call a no-op, so the non-listed buttons are not flipped
        // to !active either.
        if (buttons != null && buttons.Length > 0)
        {
            // The list serves only for Contains, which is a case-sensitive ordinal match against
            // GameObject names.
            var buttonList = new List<string>(buttons);
            // GetComponentsInChildren without includeInactive returns only components on active
            // objects, so buttons whose GameObjects are inactive are not visited.
            UIImageButton[] uiButtons = root.GetComponentsInChildren<UIImageButton>();
            UIButton[] allButtons = root.GetComponentsInChildren<UIButton>();
            foreach (UIImageButton uiButton in uiButtons)
            {
                // With buttons {"Play"} and active=true, Play's collider is enabled and every
                // other button's collider is disabled.
                if (buttonList.Contains(uiButton.name) || buttonList.Contains("All"))
                {
                    // Only the collider changes, so the button stops or starts taking input but
                    // stays visible.
                    uiButton.collider.enabled = active;
                }
                else
                {
                    uiButton.collider.enabled = !active;
                }
            }
            foreach (UIButton allButton in allButtons)
            {
                if (buttonList.Contains(allButton.name) || buttonList.Contains("All"))
                {
                    allButton.collider.enabled = active;
                }
                else
                {
                    allButton.collider.enabled = !active;
                }
            }
        }
    }

    public static void SetVisibilityForButtons(Transform root, string[] buttons, bool active)
    {
        if (buttons != null && buttons.Length > 0)
        {
            var buttonList = new List<string>(buttons);
            // The lookup skips inactive objects, so a button hidden by an earlier call is not
            // found or re-shown by a later one.
            UIImageButton[] uiButtons = root.GetComponentsInChildren<UIImageButton>();
            UIButton[] allButtons = root.GetComponentsInChildren<UIButton>();
            foreach (UIImageButton uiButton in uiButtons)
            {
                if (buttonList.Contains(uiButton.name) || buttonList.Contains("All"))
                {
                    // NGUITools.SetActive switches the whole GameObject with its children, which
                    // hides the button rather than only blocking input.
                    NGUITools.SetActive(uiButton.gameObject, active);
                    // These two names also switch their parent GameObject, so the container around
                    // them appears and disappears with the button.
                    if(uiButton.name.Equals("ComboButton") || uiButton.name.Equals("BlockButton"))
                    {
                        uiButton.transform.parent.gameObject.SetActive(active);
                    }
                }
                else
                {
                    NGUITools.SetActive(uiButton.gameObject, !active);
                    if(uiButton.name.Equals("ComboButton") || uiButton.name.Equals("BlockButton"))
                    {
                        uiButton.transform.parent.gameObject.SetActive(!active);
                    }
                }
            }
            foreach (UIButton allButton in allButtons)
            {
                if (buttonList.Contains(allButton.name) || buttonList.Contains("All"))
                {
                    NGUITools.SetActive(allButton.gameObject, active);
                }
                else
                {
                    NGUITools.SetActive(allButton.gameObject, !active);
                }
            }
        }
    }

    /// <summary>
    /// The names compare case-sensitively and only active buttons are searched. The result is null
    /// when nothing matches.
    /// </summary>
    public static GameObject GetButtonByName(Transform root, string buttonName)
    {
        UIImageButton[] uiButtons = root.GetComponentsInChildren<UIImageButton>();
        UIButton[] allButtons = root.GetComponentsInChildren<UIButton>();
        foreach (UIImageButton uiButton in uiButtons)
        {
            if (uiButton.name.Equals(buttonName))
            {
                return uiButton.gameObject;
            }
        }
        foreach (UIButton allButton in allButtons)
        {
            if (allButton.name.Equals(buttonName))
            {
                return allButton.gameObject;
            }
        }
        return null;
    }   
}
