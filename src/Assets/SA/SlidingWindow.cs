using UnityEngine;

namespace SA
{
    /// <summary>
    /// Show and Hide only move the window; its active state is left alone.
    /// </summary>
    public class SlidingWindow : MonoBehaviour
    {
        public float shownX = 0f;
        public float hiddenX = -2000f;

        public void Show()
        {
            transform.localPosition = transform.localPosition.NewX(shownX);
        }

        public void Hide()
        {
            transform.localPosition = transform.localPosition.NewX(hiddenX);
        }
    }
}
