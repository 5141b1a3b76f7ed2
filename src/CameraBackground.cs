/*
 * Each LateUpdate sets the camera background to a Color.Lerp between a past and a present color,
 * using MultiverseManager.instance.a as the factor and choosing the interior or exterior pair by
 * isInterior.
 */
using UnityEngine;

public class CameraBackground : MonoBehaviour
{
    public Color pastExteriorColor;
    public Color presentExteriorColor;
    public Color pastInteriorColor;
    public Color presentInteriorColor;
    public bool isInterior;
    private Camera cam;

    private void Awake() {
        cam = GetComponent<Camera>();
    }

    void LateUpdate() {
        if (isInterior) {
            cam.backgroundColor = Color.Lerp(pastInteriorColor, presentInteriorColor, MultiverseManager.instance.a);
            return;
        }

        cam.backgroundColor = Color.Lerp(pastExteriorColor, presentExteriorColor, MultiverseManager.instance.a);
    }
}
