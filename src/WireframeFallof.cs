/*
 * Draws a mesh as GL lines whose color fades with distance from one shared center point. Start
 * copies each triangle's three vertices from the MeshFilter's shared mesh and forces
 * isStaticGeometry on, so the first render caches world-space copies. Each render for renderCamera
 * keeps near axis-aligned edges and, when enableCulling is set, only those touching the view
 * frustum. It then colors each end of an edge by its own distance from centerPosition.
 * SetCenterPosition moves that center for every instance at once.
 */
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
public class WireframeFallof : MonoBehaviour
{
    /// <summary>
    /// Static, so a single center is shared by all instances; it stays at the world origin until
    /// SetCenterPosition is called.
    /// </summary>
    static Vector3 centerPosition = new Vector3(0.0f, 0.0f, 0.0f);
    public Material lineMaterial;
    public bool renderMesh = false;
    public bool renderLines1 = true;
    public bool renderLines2 = true;
    public bool renderLines3 = true;
    public Color lineColorMin = new Color(0.0f, 1.0f, 1.0f);
    public Color lineColorMax = new Color(0.0f, 1.0f, 1.0f);
    public float lineColorsLerpPower = 1.0f;
    public Camera renderCamera;
    public bool isStaticGeometry = false;

    public bool excludeDiagonals = true;
    /// <summary>
    /// A vertex this far or farther from centerPosition gets lineColorMin; closer vertices move
    /// toward lineColorMax.
    /// </summary>
    public float opacityFalloffMagnitude = 5.0f;
    /// <summary>
    /// Per-axis tolerance: an edge is kept when at least two of its x, y and z differences fall
    /// below this value.
    /// </summary>
    public float diagonalError = 0.5f;
    /// <summary>
    /// When false, planes stays null and every edge passes the frustum test.
    /// </summary>
    public bool enableCulling = false;

    private Vector3[] linesArray = null;
    /// <summary>
    /// Scratch buffer for the current triangle's three world-space vertices, overwritten for each
    /// triangle.
    /// </summary>
    private Vector3[] tempVecList = new Vector3[3];

    private Vector3[] linesArrayWorldSpace = null;
    private ArrayList linesList;

    // Use this for initialization
    void Start()
    {
        // This overrides any inspector value, so after Start the per-frame ToWorld path runs only
        // if isStaticGeometry is set false again.
        this.isStaticGeometry = true;
        this.linesList = new ArrayList();

        // Generate mesh generated triangle lines
        {
            MeshFilter meshFilter = this.gameObject.GetComponent<MeshFilter>();
            Mesh mesh = meshFilter.sharedMesh;
            Vector3[] vertices = mesh.vertices;
            int[] triangles = mesh.triangles;
            for (int iTri = 0; iTri + 2 < triangles.Length; iTri += 3)
            {
                for (int iTriVert = 0; iTriVert < 3; iTriVert++)
                {
                    // Vertices are copied unscaled, and a vertex used by several triangles appears
                    // once per triangle. The iTri + 2 bound drops a trailing incomplete triple.
                    this.linesList.Add(vertices[triangles[iTri + iTriVert]]);
                }
            }
            this.linesArray = (Vector3[])this.linesList.ToArray(typeof(Vector3));
            this.linesList.Clear();
        }
    }

    /// <summary>
    /// Affects every instance from its next render, because centerPosition is static and read
    /// during drawing.
    /// </summary>
    public static void SetCenterPosition(Vector3 _position)
    {
        centerPosition = _position;
    }

    /// <summary>
    /// Using this to position lines on-the-fly saves the code from rendering lines in world space
    /// this will unfortunately cause drops in framerate if enough lines are on the screen
    /// </summary>
    Vector3 ToWorld(Vector3 vec)
    {
        return this.gameObject.transform.TransformPoint(vec);
    }

    void InitializeStaticGeometry()
    {
        // Built once, so the cached lines keep the transform from the first render after
        // isStaticGeometry became true.
        if (this.isStaticGeometry && this.linesArrayWorldSpace == null)
        {
            this.linesArrayWorldSpace = new Vector3[this.linesArray.Length];
            for (int iTri = 0; iTri + 2 < this.linesArray.Length; iTri += 3)
            {
                for (int iTriVert = 0; iTriVert < 3; iTriVert++)
                {
                    this.linesArrayWorldSpace[iTri + iTriVert] = ToWorld(this.linesArray[iTri + iTriVert]);
                }

            }
        }
    }

    // Will be called after all regular rendering is done
    void OnRenderObject()
    {
        // Debug info
        int nTrisVisible = 0;
        long timeStampOriginal = System.DateTime.Now.Ticks;

        // Mesh rendering
        this.gameObject.GetComponent<Renderer>().enabled = this.renderMesh;

        if (this.linesArray == null)
        {
            Utils.LogRed("Error - linesArray is null.");
            return;
        }

        InitializeStaticGeometry();

        if (this.lineMaterial == null)
        {
            Utils.LogRed("Material is null.");
            return;
        }

        if (this.renderCamera == null)
        {
            Utils.LogRed("Rendering camera is null.");
            return;
        }

        // OnRenderObject fires for every camera; only renderCamera receives the lines.
        if (Camera.current != this.renderCamera)
        {
            return;
        }

        // Set planes manually - to avoid calculating them every frame
        Plane[] planes = null;
        Bounds bounds = new Bounds();

        if (null != this.renderCamera && this.enableCulling)
        {
            planes = GeometryUtility.CalculateFrustumPlanes(this.renderCamera);
        }

        this.lineMaterial.SetPass(0);
        // Each pair of GL.Vertex calls forms one segment. Setting GL.Color before each vertex
        // gives the segment a gradient between its two end colors.
        GL.Begin(GL.LINES);

        for (int iTri = 0; iTri + 2 < this.linesArray.Length; iTri += 3)
        {
            // Triangle vertex loop - for each line
            for (int iTriVert = 0; iTriVert < 3; iTriVert++)
            {
                // Calculate vertices without static geometry
                if (this.isStaticGeometry == false)
                {
                    // Reached only if isStaticGeometry is turned off after Start; positions then
                    // follow the transform on every draw.
                    this.tempVecList[iTriVert] = ToWorld(this.linesArray[iTri + iTriVert]);
                }
                else
                {
                    this.tempVecList[iTriVert] = this.linesArrayWorldSpace[iTri + iTriVert];
                }
            }

            // Line 1/3
            if (this.renderLines1)
            {
                // Distances are measured in world space from the shared center to each end of edge
                // 0–1.
                float dist1 = (WireframeFallof.centerPosition - this.tempVecList[0]).magnitude;
                float dist2 = (WireframeFallof.centerPosition - this.tempVecList[1]).magnitude;

                // Because && binds tighter than ||, the edge is kept when its x and y, x and z, or
                // z and y differences are under diagonalError. Example with 0.5: (0,0,0)–(2,0.2,0)
                // is kept since y and z are close; (0,0,0)–(2,0,2) is dropped.
                if (!this.excludeDiagonals || this.excludeDiagonals && (
                  Mathf.Abs(this.tempVecList[0].x - this.tempVecList[1].x) < diagonalError &&
                  Mathf.Abs(this.tempVecList[0].y - this.tempVecList[1].y) < diagonalError ||
                  (Mathf.Abs(this.tempVecList[0].x - this.tempVecList[1].x) < diagonalError &&
                  Mathf.Abs(this.tempVecList[0].z - this.tempVecList[1].z) < diagonalError) ||
                  Mathf.Abs(this.tempVecList[0].z - this.tempVecList[1].z) < diagonalError &&
                  Mathf.Abs(this.tempVecList[0].y - this.tempVecList[1].y) < diagonalError))
                {
                    bounds.SetMinMax(Vector3.Min(this.tempVecList[0], this.tempVecList[1]), Vector3.Max(this.tempVecList[0], this.tempVecList[1]));
                    // Uses the edge's axis-aligned bounding box, so an edge partly inside the
                    // frustum still draws.
                    if (planes == null || (planes != null && GeometryUtility.TestPlanesAABB(planes, bounds)))
                    {

                        // Example: opacityFalloffMagnitude 5 and distance 2 give 1 − 0.4 = 0.6;
                        // with lineColorsLerpPower 2 this becomes 0.36. At a distance of 5 or more
                        // the value is 0, the lineColorMin end.
                        float colorLerp1 = (1.0f - Mathf.Clamp01(dist1 / this.opacityFalloffMagnitude));
                        colorLerp1 = Mathf.Pow(colorLerp1, this.lineColorsLerpPower);
                        float colorLerp2 = (1.0f - Mathf.Clamp01(dist2 / this.opacityFalloffMagnitude));
                        colorLerp2 = Mathf.Pow(colorLerp2, this.lineColorsLerpPower);

                        // The edge is skipped only when both ends reach zero. If one end is inside
                        // the falloff distance, the whole segment draws, fading to lineColorMin at
                        // the far end.
                        if (!Mathf.Approximately(colorLerp1, 0) || !Mathf.Approximately(colorLerp2, 0))
                        {
                            GL.Color(Color.Lerp(this.lineColorMin, this.lineColorMax, colorLerp1));
                            GL.Vertex(this.tempVecList[0]);
                            GL.Color(Color.Lerp(this.lineColorMin, this.lineColorMax, colorLerp2));
                            GL.Vertex(this.tempVecList[1]);
                        }

                        nTrisVisible++;
                    }
                }
            }

            // Line 2/3
            if (this.renderLines2)
            {
                // Same distance, filter and color steps as edge 0–1, applied to vertices 1 and 2.
                float dist1 = (WireframeFallof.centerPosition - this.tempVecList[1]).magnitude;
                float dist2 = (WireframeFallof.centerPosition - this.tempVecList[2]).magnitude;
                if (!this.excludeDiagonals || this.excludeDiagonals && (
                  Mathf.Abs(this.tempVecList[1].x - this.tempVecList[2].x) < diagonalError &&
                  Mathf.Abs(this.tempVecList[1].y - this.tempVecList[2].y) < diagonalError ||
                  (Mathf.Abs(this.tempVecList[1].x - this.tempVecList[2].x) < diagonalError &&
                  Mathf.Abs(this.tempVecList[1].z - this.tempVecList[2].z) < diagonalError) ||
                  Mathf.Abs(this.tempVecList[1].z - this.tempVecList[2].z) < diagonalError &&
                  Mathf.Abs(this.tempVecList[1].y - this.tempVecList[2].y) < diagonalError))
                {
                    bounds.SetMinMax(Vector3.Min(this.tempVecList[1], this.tempVecList[2]), Vector3.Max(this.tempVecList[1], this.tempVecList[2]));
                    if (planes == null || (planes != null && GeometryUtility.TestPlanesAABB(planes, bounds)))
                    {

                        float colorLerp1 = (1.0f - Mathf.Clamp01(dist1 / this.opacityFalloffMagnitude));
                        colorLerp1 = Mathf.Pow(colorLerp1, this.lineColorsLerpPower);
                        float colorLerp2 = (1.0f - Mathf.Clamp01(dist2 / this.opacityFalloffMagnitude));
                        colorLerp2 = Mathf.Pow(colorLerp2, this.lineColorsLerpPower);

                        if (!Mathf.Approximately(colorLerp1, 0) || !Mathf.Approximately(colorLerp2, 0))
                        {
                            GL.Color(Color.Lerp(this.lineColorMin, this.lineColorMax, colorLerp1));
                            GL.Vertex(this.tempVecList[1]);
                            GL.Color(Color.Lerp(this.lineColorMin, this.lineColorMax, colorLerp2));
                            GL.Vertex(this.tempVecList[2]);
                        }

                        nTrisVisible++;
                    }
                }
            }

            // Line 3/3
            if (this.renderLines3)
            {
                // The third edge closes the triangle with vertices 0 and 2. An edge shared by two
                // triangles can be drawn twice.
                float dist1 = (WireframeFallof.centerPosition - this.tempVecList[0]).magnitude;
                float dist2 = (WireframeFallof.centerPosition - this.tempVecList[2]).magnitude;
                if (!this.excludeDiagonals || this.excludeDiagonals && (
                  Mathf.Abs(this.tempVecList[0].x - this.tempVecList[2].x) < diagonalError &&
                  Mathf.Abs(this.tempVecList[0].y - this.tempVecList[2].y) < diagonalError ||
                  (Mathf.Abs(this.tempVecList[0].x - this.tempVecList[2].x) < diagonalError &&
                  Mathf.Abs(this.tempVecList[0].z - this.tempVecList[2].z) < diagonalError) ||
                  Mathf.Abs(this.tempVecList[0].z - this.tempVecList[2].z) < diagonalError &&
                  Mathf.Abs(this.tempVecList[0].y - this.tempVecList[2].y) < diagonalError))
                {
                    bounds.SetMinMax(Vector3.Min(this.tempVecList[0], this.tempVecList[2]), Vector3.Max(this.tempVecList[0], this.tempVecList[2]));
                    if (planes == null || (planes != null && GeometryUtility.TestPlanesAABB(planes, bounds)))
                    {
                        float colorLerp1 = (1.0f - Mathf.Clamp01(dist1 / this.opacityFalloffMagnitude));
                        colorLerp1 = Mathf.Pow(colorLerp1, this.lineColorsLerpPower);
                        float colorLerp2 = (1.0f - Mathf.Clamp01(dist2 / this.opacityFalloffMagnitude));
                        colorLerp2 = Mathf.Pow(colorLerp2, this.lineColorsLerpPower);

                        if (!Mathf.Approximately(colorLerp1, 0) || !Mathf.Approximately(colorLerp2, 0))
                        {
                            GL.Color(Color.Lerp(this.lineColorMin, this.lineColorMax, colorLerp1));
                            GL.Vertex(this.tempVecList[0]);
                            GL.Color(Color.Lerp(this.lineColorMin, this.lineColorMax, colorLerp2));
                            GL.Vertex(this.tempVecList[2]);
                        }

                        nTrisVisible++;
                    }
                }
            }
        }
        // Closes the single LINES batch that holds every edge drawn for this object on this
        // camera.
        GL.End();
    }
}
