/*
 * Fits this RectTransform's anchors to the screen's safe area, checking every frame and applying
 * only when the area changes.
 */
using UnityEngine;

public class SafeArea : MonoBehaviour
{
    RectTransform Panel;
    /// <summary>
    /// The last applied rect; comparing against it lets Update reapply only on a change, such as a
    /// rotation.
    /// </summary>
    Rect LastSafeArea = new Rect(0, 0, 0, 0);

    void Awake()
    {
        Panel = GetComponent<RectTransform>();
        Refresh();
    }

    void Update()
    {
        Refresh();
    }

    void Refresh()
    {
        Rect safeArea = GetSafeArea();

        if (safeArea != LastSafeArea)
            ApplySafeArea(safeArea);
    }

    Rect GetSafeArea()
    {
        return Screen.safeArea;
    }

    void ApplySafeArea(Rect r)
    {
        LastSafeArea = r;

        // Convert safe area rectangle from absolute pixels to normalised anchor coordinates
        Vector2 anchorMin = r.position;
        Vector2 anchorMax = r.position + r.size;
        // For a 1125x2436 screen with a safe area at y 102 and height 2232, the anchors become (0,
        // 0.042) to (1, 0.958).
        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;
        Panel.anchorMin = anchorMin;
        Panel.anchorMax = anchorMax;
    }
}
