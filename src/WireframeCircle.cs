/*
 * Draws a circle of the given radius in the object's local XY plane as GL line segments. Start
 * samples points around the circle into a local array and a world-space copy, repeating the first
 * point to close the loop. OnRenderObject draws every (skipNSegments + 1)th segment for
 * renderingCamera only. GetPositionOnCircle interpolates along the world-space copy.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WireframeCircle : MonoBehaviour
{
    public Material material;
    public Camera renderingCamera;
    public float radius = 10.0f;
    public Color color = new Color(0.0f, 1.0f, 1.0f);
    public bool isStaticGeometry = true;

    public float[] angleIncrementQuality = new float[5]{ 0.1f, 0.1f, 0.1f, 0.1f, 0.1f };
    public int[] skipNSegmentsQuality = new int[5];
    private float angleIncrement = 0.1f;

    private int skipNSegments = 0;
    private Vector3[] pointsArray;
    private Vector3[] pointsArrayStatic;

    /// <summary>
    /// The per-quality arrays are used only when they have at least as many entries as QualityIndex
    /// reports. Otherwise angleIncrement stays 0.1 and skipNSegments stays 0.
    /// </summary>
    private void Start()
    {
        // World space points array
        if (this.angleIncrementQuality != null && this.angleIncrementQuality.Length >= QualityIndex.Instance.GetQualityIndexCount())
        {
            this.angleIncrement = this.angleIncrementQuality[(int)QualityIndex.Instance.GetIndex()];
        }

        if (this.skipNSegmentsQuality != null && this.skipNSegmentsQuality.Length >= QualityIndex.Instance.GetQualityIndexCount())
        {
            this.skipNSegments = this.skipNSegmentsQuality[(int)QualityIndex.Instance.GetIndex()];
        }

        float t = 0.0f;
        {
            int iPointCount = 0;
            // This pass only counts samples, using the same float accumulation as the filling loop
            // below, so both loops produce the same number of points. Example: a step of 0.1
            // samples t = 0, 0.1 … 6.2, giving 63 points in arrays of 64.
            while (t < (Mathf.PI * 2.0f))
            {
                iPointCount++;
                t += this.angleIncrement;
            }
            this.pointsArray = new Vector3[iPointCount + 1];
            this.pointsArrayStatic = new Vector3[iPointCount + 1];
        }

        t = 0.0f;
        int iCurrentPoint = 0;
        while (t < (Mathf.PI * 2.0f))
        {
            Vector3 point = new Vector3(this.radius * Mathf.Cos(t), this.radius * Mathf.Sin(t), 0.0f);
            t += this.angleIncrement;
            this.pointsArray[iCurrentPoint] = point;
            // The world-space copy is taken here once and reflects the transform at Start.
            this.pointsArrayStatic[iCurrentPoint] = this.gameObject.transform.TransformPoint(point);
            iCurrentPoint++;
        }
        this.pointsArray[iCurrentPoint] = this.pointsArray[0];
        this.pointsArrayStatic[iCurrentPoint] = this.gameObject.transform.TransformPoint(this.pointsArray[0]);
    }

    public Vector3 GetPositionOnCircle(float _angleRadians)
    {
        // Maps an angle in radians to a fractional index. Example: with 64 points, pi gives 62 ×
        // 0.5 = 31, which is exactly point 31. Negative angles give a negative index.
        float exactIndex = (this.pointsArrayStatic.Length - 2) * _angleRadians / (Mathf.PI * 2.0f);
        int indexL = Mathf.FloorToInt(exactIndex);
        return Vector3.Lerp(this.pointsArrayStatic[indexL], this.pointsArrayStatic[indexL + 1], exactIndex - indexL);
    }

    // Will be called after all regular rendering is done
    void OnRenderObject()
    {
        if (this.pointsArray == null)
        {
            Utils.LogRed("Error - pointsArray is null.");
            return;
        }

        if (this.pointsArrayStatic == null)
        {
            Utils.LogRed("Error - pointsArrayStatic is null.");
            return;
        }

        if (this.material == null)
        {
            Utils.LogRed("Material is null.");
            return;
        }

        if (this.renderingCamera == null)
        {
            Utils.LogRed("Rendering camera is null.");
            return;
        }

        if (Camera.current != this.renderingCamera)
        {
            return;
        }

        this.material.SetPass(0);
        GL.Begin(GL.LINES);
        int iSkippedSegments = 0;
        // Example: with skipNSegments 2, segments 0, 3, 6 and so on are drawn, and the two after
        // each are skipped.
        for (int i = 0; i < pointsArray.Length - 1; i++)
        {
            if (iSkippedSegments == 0)
            {
                iSkippedSegments = this.skipNSegments;
                GL.Color(this.color);
                // Chooses between the Start-time world positions and transforming local points on
                // each draw, which follows the object as it moves.
                if (this.isStaticGeometry)
                {
                    GL.Vertex(this.pointsArrayStatic[i]);
                    GL.Vertex(this.pointsArrayStatic[i + 1]);
                }
                else
                {
                    GL.Vertex(this.gameObject.transform.TransformPoint(this.pointsArray[i]));
                    GL.Vertex(this.gameObject.transform.TransformPoint(this.pointsArray[i + 1]));
                }
            }
            else
            {
                iSkippedSegments--;
            }
        }
        GL.End();
    }
}
