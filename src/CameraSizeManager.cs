/*
 * Caps the frame rate at 60 and zooms the main orthographic camera out so that at least
 * targetWidth world units fit across the screen.
 */
using UnityEngine;

public class CameraSizeManager : MonoBehaviour
{
    [SerializeField] float targetWidth = 4f;
    Camera camera;

    // Start is called before the first frame update
    void Start()
    {
        Application.targetFrameRate = 60;
        camera = Camera.main;

        // Twice the orthographic size is the visible height, and that times aspect is the visible
        // width. At size 5 and aspect 0.3 the screen shows 3 units, so the size becomes 5 × 4 / 3
        // ≈ 6.67 and the width becomes 4.
        float unitsPerPixel = camera.orthographicSize * 2 * camera.aspect;
        if (unitsPerPixel < targetWidth)
        {
            camera.orthographicSize = (targetWidth / unitsPerPixel) * camera.orthographicSize;
        }
    }
}
