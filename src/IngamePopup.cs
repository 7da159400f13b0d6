/*
 * Base for modal popups, tracked in a static shown list that PopupsShown reads; BoosterButton uses
 * it to block casting. Show creates an object carrying the popup and stores its text and close
 * callback. Hide removes the popup from the list, destroys it, then runs the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IngamePopup : MonoBehaviour
{
    public static List<IngamePopup> shown = new List<IngamePopup>();

    internal string text;
    private Action onClose;

    public static bool PopupsShown()
    {
        return shown.Count > 0;
    }

    protected static T Show<T>(string text, Action onClose) where T : IngamePopup
    {
        T popup = new GameObject(typeof(T).Name).AddComponent<T>();
        popup.text = text;
        popup.onClose = onClose;
        shown.Add(popup);
        return popup;
    }

    protected void Hide()
    {
        shown.Remove(this);
        Destroy(gameObject);
        if (onClose != null)
        {
            onClose();
        }
    }
}
