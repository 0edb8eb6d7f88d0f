/*
 * Draws a mesh as colored GL lines. Start copies each triangle's three vertices from the
 * MeshFilter's shared mesh into linesArray, with y scaled by extrudeStrength. OnRenderObject works
 * only for renderCamera: it gets world positions, either cached once for static geometry or
 * recomputed and optionally animated each frame. It keeps triangle edges that are near
 * axis-aligned and touch the view frustum, then colors each edge by its height between minHeight
 * and maxHeight. Both the caching step and the per-frame path update those two fields.
 */
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
public class Wireframe : MonoBehaviour
{
    public Material lineMaterial;
    public bool renderMesh = false;
    public bool renderLines1 = true;
    public bool renderLines2 = true;
    public bool renderLines3 = true;
    public Color lineColorBottom = new Color(0.0f, 1.0f, 1.0f);
    public Color lineColorTop = new Color(0.0f, 1.0f, 1.0f);
    public float lineColorsLerpPower = 1.0f;
    public Camera renderCamera;

    public bool excludeDiagonals = true;
    public float extrudeStrength = 1.0f;
    public bool signalAnimation = false;
    public bool isStaticGeometry = true;

    /// <summary>
    /// Holds three consecutive local-space entries per mesh triangle. A vertex shared by several
    /// triangles is repeated once per triangle.
    /// </summary>
    private Vector3[] linesArray = null;
    /// <summary>
    /// Used when excludeDiagonals is set: an edge is kept only if at least two of its x, y and z
    /// differences fall below this value.
    /// </summary>
    public float diagonalError = 0.01f;
    /// <summary>
    /// Scratch buffer for the current triangle's three world-space vertices, overwritten for every
    /// triangle.
    /// </summary>
    private Vector3[] tempVecList = new Vector3[3];
    /// <summary>
    /// These sentinels only ever widen and are never reset. Any vertex with y between -10000 and
    /// 10000 replaces them. In the animated path they keep the most extreme heights reached so far,
    /// including wobble offsets.
    /// </summary>
    private float minHeight = 10000.0f;
    private float maxHeight = -10000.0f;

    /// <summary>
    /// Built once on the first render while isStaticGeometry is set, so later transform changes are
    /// not reflected.
    /// </summary>
    private Vector3[] linesArrayWorldSpace = null;
    private ArrayList linesList;

    // Use this for initialization
    void Start()
    {
        this.linesList = new ArrayList();

        // Generate mesh generated triangle lines
        {
            // Needs a MeshFilter with a shared mesh on the same object. Index triples from
            // mesh.triangles are expanded into the positions they point at.
            MeshFilter meshFilter = this.gameObject.GetComponent<MeshFilter>();
            Mesh mesh = meshFilter.sharedMesh;
            Vector3[] vertices = mesh.vertices;
            int[] triangles = mesh.triangles;
            // The iTri + 2 bound drops any trailing indices that do not form a whole triangle.
            for (int iTri = 0; iTri + 2 < triangles.Length; iTri += 3)
            {
                for (int iTriVert = 0; iTriVert < 3; iTriVert++)
                {
                    Vector3 vertex = vertices[triangles[iTri + iTriVert]];
                    // Example: extrudeStrength 2 turns local (1, 0.5, 3) into (1, 1, 3); x and z
                    // are left unscaled.
                    this.linesList.Add(new Vector3(vertex.x, vertex.y * this.extrudeStrength, vertex.z));
                }

            }
            this.linesArray = (Vector3[])this.linesList.ToArray(typeof(Vector3));
            this.linesList.Clear();
        }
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
        // Runs only once: after the array exists the check fails. The cached positions and the
        // static height range therefore reflect the transform at the first render.
        if (this.isStaticGeometry && this.linesArrayWorldSpace == null)
        {
            this.linesArrayWorldSpace = new Vector3[this.linesArray.Length];
            for (int iTri = 0; iTri + 2 < this.linesArray.Length; iTri += 3)
            {
                for (int iTriVert = 0; iTriVert < 3; iTriVert++)
                {
                    this.linesArrayWorldSpace[iTri + iTriVert] = ToWorld(this.linesArray[iTri + iTriVert]);

                    if (this.linesArrayWorldSpace[iTri + iTriVert].y > this.maxHeight)
                    {
                        this.maxHeight = this.linesArrayWorldSpace[iTri + iTriVert].y;
                    }
                    if (this.linesArrayWorldSpace[iTri + iTriVert].y < this.minHeight)
                    {
                        this.minHeight = this.linesArrayWorldSpace[iTri + iTriVert].y;
                    }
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
        this.gameObject.GetComponent<Renderer>().enabled = renderMesh;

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
            Utils.LogRed("Render camera is null.");
            return;
        }

        // OnRenderObject is invoked for every camera; lines go only into renderCamera's pass.
        if (Camera.current != this.renderCamera)
        {
            return;
        }

        // Set planes manually - to avoid calculating them every frame
        Plane[] planes = null;
        Bounds bounds = new Bounds();

        if (null != this.renderCamera)
        {
            // Below, each edge's axis-aligned bounding box is tested against these planes, so an
            // edge partly inside the frustum still draws.
            planes = GeometryUtility.CalculateFrustumPlanes(this.renderCamera);
        }

        this.lineMaterial.SetPass(0);
        // Between Begin and End, each pair of GL.Vertex calls forms one segment, drawn in the
        // color last set by GL.Color.
        GL.Begin(GL.LINES);
        for (int iTri = 0; iTri + 2 < this.linesArray.Length; iTri += 3)
        {
            // Triangle vertex loop - for each line
            for (int iTriVert = 0; iTriVert < 3; iTriVert++)
            {
                // Calculate vertices without static geometry
                if (this.isStaticGeometry == false)
                {
                    // Dynamic path: world positions are recomputed on every draw, so moving the
                    // object moves the lines, and the height range widens with any new extremes.
                    this.tempVecList[iTriVert] = ToWorld(this.linesArray[iTri + iTriVert]);


                    if (this.signalAnimation == true)
                    {
                        // The parity of int(z * 20) picks one of two wobble formulas. Example: z =
                        // 0.37 gives 7, which is odd, so the else branch runs; z = -0.37 gives -7,
                        // whose remainder -1 is also odd. Utils.RandFloat adds fresh jitter on
                        // every draw.
                        int modZ = (int)(this.tempVecList[iTriVert].z * 20.0f);
                        if (modZ % 2 == 0)
                        {
                            this.tempVecList[iTriVert].y += (Mathf.Sin(this.tempVecList[iTriVert].x * 10 + Time.timeSinceLevelLoad * 15) + Mathf.Cos(this.tempVecList[iTriVert].z * 10 + Time.timeSinceLevelLoad * 19)) * Utils.RandFloat(0.012f, 0.014f) * (Mathf.Sin(Time.timeSinceLevelLoad * 15) + 1.0f) * (Mathf.Cos(Time.timeSinceLevelLoad * 5) + 1.0f) * 0.5f;
                        }
                        else
                        {
                            this.tempVecList[iTriVert].y += (Mathf.Sin(this.tempVecList[iTriVert].x * 10 + Time.timeSinceLevelLoad * 22) + Mathf.Cos(this.tempVecList[iTriVert].z * 10 + Time.timeSinceLevelLoad * 13)) * Utils.RandFloat(0.01f, 0.012f);
                        }
                    }

                    if (this.tempVecList[iTriVert].y > this.maxHeight)
                    {
                        this.maxHeight = this.tempVecList[iTriVert].y;
                    }
                    if (this.tempVecList[iTriVert].y < this.minHeight)
                    {
                        this.minHeight = this.tempVecList[iTriVert].y;
                    }
                }
                else
                {
                    this.tempVecList[iTriVert] = this.linesArrayWorldSpace[iTri + iTriVert];
                }
            }

            // The three edges are vertices 0–1, 1–2 and 0–2. An edge shared by two triangles is
            // tested, and may be drawn, once per triangle.
            if (this.renderLines1)
            {
                // Because && binds tighter than ||, this reads (x and y close) or (x and z close)
                // or (z and y close). Example with diagonalError 0.01: (0,0,0)–(1,0,0) is kept
                // since y and z match; (0,0,0)–(1,0,1) is dropped since only y matches.
                if (!this.excludeDiagonals || this.excludeDiagonals && (
                  Mathf.Abs(this.tempVecList[0].x - this.tempVecList[1].x) < diagonalError &&
                  Mathf.Abs(this.tempVecList[0].y - this.tempVecList[1].y) < diagonalError ||
                  (Mathf.Abs(this.tempVecList[0].x - this.tempVecList[1].x) < diagonalError &&
                  Mathf.Abs(this.tempVecList[0].z - this.tempVecList[1].z) < diagonalError) ||
                  Mathf.Abs(this.tempVecList[0].z - this.tempVecList[1].z) < diagonalError &&
                  Mathf.Abs(this.tempVecList[0].y - this.tempVecList[1].y) < diagonalError))
                {
                    bounds.SetMinMax(Vector3.Min(this.tempVecList[0], this.tempVecList[1]), Vector3.Max(this.tempVecList[0], this.tempVecList[1]));
                    if (planes == null || (planes != null && GeometryUtility.TestPlanesAABB(planes, bounds)))
                    {

                        float averageY = (this.tempVecList[0].y + this.tempVecList[1].y) / 2;
                        // Example: minHeight 0, maxHeight 10 and average y 5 give 0.5; with
                        // lineColorsLerpPower 2 that becomes 0.25, a quarter of the way from
                        // lineColorBottom to lineColorTop. If minHeight equals maxHeight,
                        // InverseLerp yields 0 and the bottom color is used.
                        float colorLerp = Mathf.Pow(Mathf.InverseLerp(this.minHeight, this.maxHeight, averageY), this.lineColorsLerpPower);

                        // Drawing Code - Draw a lines between pairs of vertices in the current triangle
                        GL.Color(Color.Lerp(this.lineColorBottom, this.lineColorTop, colorLerp));
                        GL.Vertex(this.tempVecList[0]);
                        GL.Vertex(this.tempVecList[1]);
                        nTrisVisible++;
                    }
                }
            }

            if (this.renderLines2)
            {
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

                        float averageY = (this.tempVecList[1].y + this.tempVecList[2].y) / 2;
                        float colorLerp = Mathf.Pow(Mathf.InverseLerp(this.minHeight, this.maxHeight, averageY), this.lineColorsLerpPower);

                        // Drawing Code - Draw a lines between pairs of vertices in the current triangle
                        GL.Color(Color.Lerp(this.lineColorBottom, this.lineColorTop, colorLerp));
                        GL.Vertex(this.tempVecList[1]);
                        GL.Vertex(this.tempVecList[2]);
                        nTrisVisible++;
                    }
                }
            }

            if (this.renderLines3)
            {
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

                        float averageY = (this.tempVecList[0].y + this.tempVecList[2].y) / 2;
                        float colorLerp = Mathf.Pow(Mathf.InverseLerp(this.minHeight, this.maxHeight, averageY), this.lineColorsLerpPower);

                        // Drawing Code - Draw a lines between pairs of vertices in the current triangle
                        GL.Color(Color.Lerp(this.lineColorBottom, this.lineColorTop, colorLerp));
                        GL.Vertex(this.tempVecList[0]);
                        GL.Vertex(this.tempVecList[2]);
                        nTrisVisible++;
                    }
                }
            }
        }
        GL.End();
    }
}
