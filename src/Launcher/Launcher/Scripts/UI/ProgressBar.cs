using UnityEngine;

namespace Launcher.Launcher.Scripts.UI
{
    /// <summary>
    /// The launcher screen's progress bar; progress runs from 0 to 1.
    /// </summary>
    public class ProgressBar : MonoBehaviour
    {
        public float progress { get; set; }
    }
}
