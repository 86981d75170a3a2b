/*
 * Stores the title, message and up to two button callbacks in its properties and shows the dialog
 * by activating its game object; ShowCloseDialog is ShowDialog with no second callback.
 */
using System;
using UnityEngine;

namespace Launcher.Launcher.Scripts.UI
{
    /// <summary>
    /// The launcher screen's dialog: a title, a message and one or two buttons.
    /// </summary>
    public class Dialog : MonoBehaviour
    {
        public string Title { get; private set; }

        public string Message { get; private set; }

        public Action OnFirst { get; private set; }

        public Action OnSecond { get; private set; }

        public void ShowDialog(string title, string message, Action onFirst, Action onSecond)
        {
            Title = title;
            Message = message;
            OnFirst = onFirst;
            OnSecond = onSecond;
            gameObject.SetActive(true);
            // Each dialog shown is also written to the Unity console.
            Debug.Log("[Dialog] " + title + ": " + message);
        }

        public void ShowCloseDialog(string title, string message, Action onClose)
        {
            ShowDialog(title, message, onClose, null);
        }

        /// <summary>
        /// Only hides the object; the title, message and callbacks keep the values the last
        /// ShowDialog set.
        /// </summary>
        public void CloseDialog()
        {
            gameObject.SetActive(false);
        }
    }
}
