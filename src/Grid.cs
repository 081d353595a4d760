/*
 * Draws a line grid over a box in the object's local space, using immediate-mode GL during every
 * camera's render pass, including in the editor. The box, gridArea, is split into countX by countY
 * by countZ cells. Its center and size are copied onto an attached BoxCollider whenever OnValidate
 * runs or the GridArea setter is used. Lines use the serialized material, or a shared hidden
 * material built on first use.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Grid : MonoBehaviour
{
    [SerializeField]
    private Bounds gridArea = new Bounds(Vector3.zero, Vector3.one);
    public int countX = 1;
    public int countY = 1;
    public int countZ = 1;

    public Color lineColor = Color.white;

    private static Material defaultMaterial;
    [SerializeField]
    private Material material;

    public Material renderMaterial
    {
        get
        {
            if (material)
            {
                return material;
            }

            // The fallback material is static and created once for all grids; alpha blending, no
            // culling and no depth writes let lines draw translucently from either side.
            if (!defaultMaterial)
            {
                Shader shader = Shader.Find("Hidden/Internal-Colored");
                if (!shader)
                {
                    // When no shader is found, null is returned and nothing is cached, so the
                    // lookup repeats on the next call.
                    return null;
                }

                defaultMaterial = new Material(shader)
                {
                    hideFlags = HideFlags.HideAndDontSave
                };
                defaultMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                defaultMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                defaultMaterial.SetInt("_Cull", 0);
                defaultMaterial.SetInt("_ZWrite", 0);
            }

            return defaultMaterial;
        }
        set
        {
            material = value;
        }
    }

    BoxCollider boxCollider;

    public Bounds GridArea
    {
        get
        {
            return gridArea;
        }

        set
        {
            gridArea = value;
            OnValidate();
        }
    }

    private void Start()
    {
        boxCollider = GetComponent<BoxCollider>();
    }



    /// <summary>
    /// Called by the editor on inspector changes and by the GridArea setter; it does nothing when
    /// no BoxCollider is attached.
    /// </summary>
    void OnValidate()
    {
        if (!boxCollider)
        {
            boxCollider = GetComponent<BoxCollider>();
            if (!boxCollider)
            {
                return;
            }
        }

        boxCollider.center = gridArea.center;
        boxCollider.size = gridArea.size;
    }

    private void OnEnable()
    {
    }

    /// <summary>
    /// Maps step v of vBase evenly from a to b: a -0.5, b 0.5, v 1 and vBase 4 give -0.25. A zero
    /// base returns the midpoint, so an axis with no divisions gets one position through its
    /// middle.
    /// </summary>
    static float FixedLerp(float a, float b, int v, float vBase)
    {
        if (vBase == 0 || float.IsNaN(vBase))
        {
            return (a + b) / 2;
        }
        else
        {
            return (((b - a) * v) / vBase) + a;
        }
    }

    private void OnRenderObject()
    {
        if (!isActiveAndEnabled)
        {
            return;
        }


        if (this.countX <= 0 && this.countY <= 0 && this.countZ <= 0)
        {
            return;
        }

        Camera camera = Camera.current;
        // Skips cameras whose culling mask excludes this object's layer.
        if ((camera.cullingMask & (1 << gameObject.layer)) == 0)
        {
            return;
        }

        renderMaterial.SetPass(0);

        GL.PushMatrix();
        // Vertices are given in local space, so the grid follows the object's position, rotation
        // and scale.
        GL.MultMatrix(transform.localToWorldMatrix);


        GL.Begin(GL.LINES);
        GL.Color(lineColor);

        int j, k, l;
        float x, y, z;

        Vector3 cellSize = gridArea.min;
        Vector3 size = gridArea.max;

        // An axis with a flat extent gets zero divisions, so it collapses to a single midpoint
        // position.
        int countX = Mathf.Approximately(cellSize.x, size.x) ? 0 : this.countX;
        int countY = Mathf.Approximately(cellSize.y, size.y) ? 0 : this.countY;
        int countZ = Mathf.Approximately(cellSize.z, size.z) ? 0 : this.countZ;

        // Each flag is true when its axis has divisions, meaning lines running along that axis are
        // drawn.
        bool skipX = countX > 0;
        bool skipY = countY > 0;
        bool skipZ = countZ > 0;

        // Example: a 2 by 2 grid with a flat Z extent has countZ 0. This pass draws three
        // Y-direction lines at x = min, middle and max, and the pass below draws three X-direction
        // lines, giving two by two cells.
        if (skipY || skipZ)
        {
            for (j = 0; j <= countX; ++j)
            {
                x = FixedLerp(cellSize.x, size.x, j, countX);
                if (skipZ)
                {
                    for (k = 0; k <= countY; ++k)
                    {
                        y = FixedLerp(cellSize.y, size.y, k, countY);
                        GL.Vertex3(x, y, cellSize.z);
                        GL.Vertex3(x, y, size.z);
                    }
                }
                if (skipY)
                {
                    for (l = 0; l <= countZ; ++l)
                    {
                        z = FixedLerp(cellSize.z, size.z, l, countZ);
                        GL.Vertex3(x, cellSize.y, z);
                        GL.Vertex3(x, size.y, z);
                    }
                }
            }
        }

        if (skipX)
        {
            for (k = 0; k <= countY; ++k)
            {
                y = FixedLerp(cellSize.y, size.y, k, countY);
                for (l = 0; l <= countZ; ++l)
                {
                    z = FixedLerp(cellSize.z, size.z, l, countZ);
                    GL.Vertex3(cellSize.x, y, z);
                    GL.Vertex3(size.x, y, z);
                }
            }
        }
        GL.End();
        GL.PopMatrix();

    }

    public void SetGrid(float cellWidth, float cellHeight, float cellDepth, int gridWidth, int gridHeight, int gridDepth)
    {
        SetGrid(cellWidth, cellHeight, cellDepth, gridWidth, gridHeight, gridDepth, Vector3.zero);
    }

    public void SetGrid(float cellWidth, float cellHeight, float cellDepth, int gridWidth, int gridHeight, int gridDepth, Vector3 alignment)
    {
        // alignment scales the size into the center: zero centers the grid on the local origin,
        // and (0.5, 0.5, 0.5) puts its min corner there. The area is written directly, so the
        // BoxCollider is not updated here.
        gridArea.size = new Vector3(cellWidth * gridWidth, cellHeight * gridHeight, cellDepth * gridDepth);
        gridArea.center = Vector3.Scale(gridArea.size, alignment);
        this.countX = gridWidth;
        this.countY = gridHeight;
        this.countZ = gridDepth;
    }
}
