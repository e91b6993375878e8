/// <summary>
/// Builds one wall of a route segment as a four-vertex quad mesh and a matching trigger polygon.
/// The route sets its bottom and top inner edges, and each setter rebuilds both the mesh and the
/// collider. While the player stays inside, the wall reports a hit on every physics step.
/// </summary>
[UnityEngine.RequireComponent(typeof(UnityEngine.MeshFilter))]
[UnityEngine.RequireComponent(typeof(UnityEngine.MeshRenderer))]
[UnityEngine.RequireComponent(typeof(UnityEngine.PolygonCollider2D))]
public class DrunkWall : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Maps vertex 0 to the bottom-left, 1 to the top-left, 2 to the top-right and 3 to the
    /// bottom-right corner of the texture.
    /// </summary>
    private static UnityEngine.Vector2[] uvs = new UnityEngine.Vector2[]
    {
        new UnityEngine.Vector2(0f,0f),
        new UnityEngine.Vector2(0f,1f),
        new UnityEngine.Vector2(1f,1f),
        new UnityEngine.Vector2(1f,0f),
    };

    /// <summary>
    /// Splits the quad along the diagonal from vertex 1 to vertex 3.
    /// </summary>
    private static int[] triangles = new int[]
    {
        0,1,3,
        1,2,3
    };

    [UnityEngine.Header("Param")]
    public float Depth = -0.1f;
    public float Height = 2f;
    public float Width = 6f;

    public UnityEngine.Material meshMat;

    /// <summary>
    /// Picks which side of pos the wall extends, so for both walls pos is the inner edge.
    /// </summary>
    public bool isLeft;

    // components
    private UnityEngine.MeshFilter filter;
    private UnityEngine.MeshRenderer mRenderer;
    private UnityEngine.PolygonCollider2D mPolygon;
    private UnityEngine.Transform trans;
    private UnityEngine.Mesh mesh;

    // positions
    private UnityEngine.Vector3[] vertices = new UnityEngine.Vector3[4];
    private float topPos;
    private float bottomPos;

    // functions
    public void Init()
    {
        trans = transform;

        // components
        filter = GetComponent<UnityEngine.MeshFilter>();
        mRenderer = GetComponent<UnityEngine.MeshRenderer>();
        mPolygon = GetComponent<UnityEngine.PolygonCollider2D>();

        // Makes sure the filter has a mesh object for SetVertices to write into.
        if (!filter.mesh)
            filter.mesh = new UnityEngine.Mesh();
        mesh = filter.mesh;

        mRenderer.material = meshMat;
    }

    public void Reset()
    {
        // Starts the inner edges one unit either side of the centre, until the route's MoveWall
        // overwrites them.
        SetTopPos(isLeft ? -1 : 1);
        SetBottomPos(isLeft ? -1 : 1);
    }

    public void SetTopPos(float pos)
    {
        if (isLeft)
        {
            // A left wall spans pos - Width to pos, e.g. pos -2 with Width 6 covers x -8 to -2.
            vertices[1] = new UnityEngine.Vector3(pos - Width, Height, Depth);
            vertices[2] = new UnityEngine.Vector3(pos, Height, Depth);
        }
        else
        {
            vertices[1] = new UnityEngine.Vector3(pos, Height, Depth);
            vertices[2] = new UnityEngine.Vector3(Width + pos, Height, Depth);
        }
        SetVertices();
    }

    public void SetBottomPos(float pos)
    {
        if (isLeft)
        {
            vertices[0] = new UnityEngine.Vector3(pos - Width, 0, Depth);
            vertices[3] = new UnityEngine.Vector3(pos, 0, Depth);
        }
        else
        {
            vertices[0] = new UnityEngine.Vector3(pos, 0, Depth);
            vertices[3] = new UnityEngine.Vector3(Width + pos, 0, Depth);
        }
        SetVertices();
    }

    /// <summary>
    /// The checks let the setters run before Init has fetched the components.
    /// </summary>
    public void SetVertices()
    {
        if (mesh)
        {
            mesh.vertices = vertices;
            mesh.triangles = triangles;
            mesh.uv = uvs;
        }
        if (mPolygon)
        {
            mPolygon.points = GetPoints();
        }
    }

    /// <summary>
    /// Unlike OnTriggerEnter2D, this fires on every physics step of an overlap, so the map's faster
    /// drain lasts as long as the contact.
    /// </summary>
    private void OnTriggerStay2D(UnityEngine.Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            SingletonMonoBehaviour<DrunkGameMap>.Instance.OnPlayerHitWall();
        }
    }

    /// <summary>
    /// Keeps the vertex order 0 to 3, which traces the quad's outline, and drops z for the 2D
    /// collider.
    /// </summary>
    private UnityEngine.Vector2[] GetPoints()
    {
        UnityEngine.Vector2[] v = new UnityEngine.Vector2[4];
        for (int i = 0; i < 4; i++)
        {
            v[i] = vertices[i];
        }
        return v;
    }
}
