/*
 * Tints each object's material by its distance from one shared centre: colorMax at the centre,
 * colorMin at opacityFalloffMagnitude or beyond, with fallowPower shaping the curve between them.
 * BaseViewManager sets that static centre.
 */
using UnityEngine;


[ExecuteInEditMode]
public class SonarLocationOpacityManager : MonoBehaviour
{

    public Color colorMin;
    public Color colorMax;

    //-----

    private static Vector3 centerPosition = new Vector3(0.0f, 0.0f, 0.0f);

    //-----

    public float fallowPower = 1.0f;
    public float opacityFalloffMagnitude = 5.0f;

    Material material;



    void Awake()
    {
        // Renderer.material gives this object its own material instance, so tinting it does not
        // affect other objects.
        material = GetComponent<Renderer>().material;
    }


    void OnWillRenderObject()
    {
        float distance = (centerPosition - gameObject.transform.position).magnitude;

        // Example: a distance of 2.5 with a magnitude of 5 gives 0.5, which inverts to 0.5; with a
        // power of 1 the colour is halfway between colorMin and colorMax.
        float interpValue = Mathf.Clamp01(distance / opacityFalloffMagnitude);
        interpValue = 1.0f - interpValue;

        material.SetColor("_Color", Color.Lerp(colorMin, colorMax, Mathf.Pow(interpValue, fallowPower)));
    }

    public static void SetCenterPosition(Vector3 _position)
    {
        centerPosition = _position;
    }
}
