// Stand-in for the MaterialUI asset: ToastManager (prints the toast), DialogManager (progress and alert dialogs as plain objects with texts and buttons), MaterialIconHelper, MaterialIconEnum, ImageData.
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;

namespace MaterialUI
{
    public enum MaterialIconEnum
    {
        HOURGLASS_EMPTY,
        DELETE
    }

    public class ImageData
    {
    }

    public static class MaterialIconHelper
    {
        public static ImageData GetIcon(MaterialIconEnum icon)
        {
            return new ImageData();
        }
    }

    public static class ToastManager
    {
        public static void Show(string content, float duration, Color panelColor, Color textColor, int fontSize, Transform parent)
        {
            // Only prints the content, and the duration, colors, font size and parent are ignored;
            // MaterialUI's ToastManager instead shows a panel on screen for the given time.
            Host.Print("toast: " + content);
        }
    }

    public class DialogProgress : MonoBehaviour
    {
        public void Hide()
        {
            Destroy(gameObject);
        }
    }

    public class DialogAlert : MonoBehaviour
    {
        public void Hide()
        {
            Destroy(gameObject);
        }
    }

    public static class DialogManager
    {
        /// <summary>
        /// The icon and startStationaryAtZero are ignored, so the result is a plain object holding
        /// title and body labels, with no visible progress bar.
        /// </summary>
        public static DialogProgress ShowProgressLinear(string bodyText, string titleText, ImageData icon, bool startStationaryAtZero = true)
        {
            return Dialog("DialogProgress", titleText, bodyText).AddComponent<DialogProgress>();
        }

        public static DialogAlert ShowAlert(string bodyText, Action onAffirmativeButtonClicked, string affirmativeButtonText, string titleText, ImageData icon,
            Action onDismissiveButtonClicked = null, string dismissiveButtonText = null)
        {
            GameObject dialog = Dialog("DialogAlert", titleText, bodyText);
            DialogAlert alert = dialog.AddComponent<DialogAlert>();
            AddButton(alert, "AffirmativeButton", affirmativeButtonText, onAffirmativeButtonClicked);
            AddButton(alert, "DismissiveButton", dismissiveButtonText, onDismissiveButtonClicked);
            return alert;
        }

        static GameObject Dialog(string name, string title, string body)
        {
            GameObject dialog = new GameObject(name);
            Label(dialog, "Title", title);
            Label(dialog, "Body", body);
            return dialog;
        }

        static void Label(GameObject parent, string name, string text)
        {
            GameObject label = new GameObject(name);
            label.transform.SetParent(parent.transform, false);
            label.AddComponent<Text>().text = text;
        }

        static void AddButton(DialogAlert alert, string name, string text, Action action)
        {
            if (text == null)
            {
                return;
            }
            GameObject g = new GameObject(name);
            g.transform.SetParent(alert.transform, false);
            g.AddComponent<Button>().onClick.AddListener(() =>
            {
                if (action != null)
                {
                    action();
                }
                alert.Hide();
            });
            Label(g, "Text", text);
        }
    }
}
