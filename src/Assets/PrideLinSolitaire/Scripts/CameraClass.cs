/*
 * Fits the camera viewport to a portrait frame whose height is 1.5 times its width, centring it
 * with bars at the sides or at top and bottom, then removes this component after that single run.
 */
using UnityEngine;

public class CameraClass : MonoBehaviour {

    /// <summary>
    /// 画面比率に合わせてカメラの表示領域を調整
    /// </summary>
    void Awake () {
        Camera target_camera = gameObject.GetComponent<Camera>();
        float target_aspect = 1.5f;
        float screen_aspect = (float)Screen.height / (float)Screen.width;
        float scale;

        // Example: a 1536x2048 screen gives 1.333, so the width scales to 0.889 at x offset 0.056.
        // A 1080x1920 screen gives 1.778, so the height scales to 0.844 at y offset 0.078.
        if (target_aspect > screen_aspect) {
            scale = screen_aspect / target_aspect;
            target_camera.rect = new Rect((1.0f - scale) * 0.5f, 0.0f, scale, 1.0f);
        } else {
            scale = target_aspect / screen_aspect;
            target_camera.rect = new Rect(0.0f, (1.0f - scale) * 0.5f, 1.0f, scale);
        }

        Destroy(this);
    }
}
