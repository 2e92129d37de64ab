/*
 * Draws a wheel's skid trail as a ring buffer of Steps quads in a mesh. The mesh is owned by a
 * separate object under a shared "Trails" parent, so the trail stays in world space. FixedUpdate
 * clears the contact flag and arms one step, and OnTriggerStay, which runs after it in the physics
 * step, sets the flag again. Update then adds at most one quad per physics step, and only while
 * touching a trigger. Older quads fade in alpha and the newest keep BaseColor.
 */
using UnityEngine;

public class WheelTrailRenderer : MonoBehaviour
{
    public int Steps = 100;
    public float Lenght = 1;
    public float Width = 1;
    public Material Material;
    public Color BaseColor = Color.white;

    public int FadeStartSteps = 20;

    private bool colliding;
    private Mesh mesh;
    private bool step       =  false;
    private Vector3 prevPos;
    private Vector3 prevRight;
    private int[] triangles;
    private Vector2[] uv;
    private float uvPos;
    private Vector3[] vertices;
    private Color[] colors;
    private Transform rendererTransform;
    private int index;
    /// <summary>
    /// Static, so every trail renderer shares the one parent object created by the first Awake.
    /// </summary>
    private static Transform parent;

    protected void Awake()
    {
        if (parent == null)
            parent = new GameObject("Trails").transform;

        mesh = new Mesh() {name = "Trail"};
        mesh.MarkDynamic();

        // Buffers are sized from Steps once here; changing Steps later does not resize them.
        triangles = new int[Steps*6] ;
        vertices = new Vector3[Steps*4];
        colors = new Color[Steps * 4];
        uv = new Vector2[Steps*4];

        CreateTriangles();

        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();

        rendererTransform = new GameObject("TrailRenderer").transform;
        rendererTransform.gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
        rendererTransform.gameObject.AddComponent<MeshRenderer>().sharedMaterial = Material;

        rendererTransform.SetParent(parent);

        prevPos = transform.position;
        prevRight = transform.right;
    }

    protected void OnDestroy()
    {
        if (rendererTransform != null)
            Destroy(rendererTransform.gameObject);
        
        Destroy(mesh);
    }

    protected void Update()
    {
        if (colliding && step)
        {
            step = false;
            AddStep();
            UpdateAlpha();
            UpdateMesh();
         
        }

        // Refreshed every frame, even without contact, so a new quad starts from the last frame's
        // pose rather than from where contact was lost.
        prevPos = transform.position;
        prevRight = transform.right;
    }

    private void UpdateAlpha()
    {
        // index is the next slot to overwrite, so it holds the oldest quad and end - 1 the newest;
        // positions past Steps wrap through the modulo.
        var end = Steps + index;
        var fadeStart = end - FadeStartSteps;


        // Alpha grows by diff twice per quad, starting at the oldest. Example: with Steps 100 and
        // alpha 1, diff is 0.02, so edges reach full alpha after 25 quads and are clamped there.
        float diff = BaseColor.a / Steps * 2f;
        var currentDiffColor = BaseColor;
        currentDiffColor.a = 0;
        for (int i = index; i < fadeStart; i++)
        {        
            currentDiffColor.a = Mathf.Clamp01(currentDiffColor.a + diff);

            int startI = (i % Steps) * 4;
            colors[startI + 0] = currentDiffColor;
            colors[startI + 1] = currentDiffColor;
            currentDiffColor.a = Mathf.Clamp01(currentDiffColor.a + diff);
            colors[startI + 2] = currentDiffColor;
            colors[startI + 3] = currentDiffColor;
        }

        // The newest FadeStartSteps quads keep BaseColor unchanged.
        for (int i = fadeStart; i < end; i++)
        {
            for (int f = 0; f < 4; f++)
            {
                int currentI = ((i % Steps) * 4) + f;
                colors[currentI] = BaseColor;
            }
        }
    }

    protected void FixedUpdate()
    {
        colliding = false;
        step = true;
    }

    private void CreateTriangles()
    {
        for(int i = 0; i < Steps; i++)
        {
            int startTri    = i * 6;
            int startVert   = i * 4;

            // Two triangles per quad, (0,1,2) and (1,3,2), share the 1–2 edge; this index layout
            // never changes, only vertex positions do.
            triangles[startTri + 0] = startVert + 0;
            triangles[startTri + 1] = startVert + 1;
            triangles[startTri + 2] = startVert + 2;
            triangles[startTri + 3] = startVert + 1;
            triangles[startTri + 4] = startVert + 3;
            triangles[startTri + 5] = startVert + 2;
        }
    }

    private void AddStep()
    {
        var position = transform.position;
        var right = transform.right;
        var dist = (position - prevPos).magnitude;
        int startVert = index * 4;

        // The rear edge uses the previous frame's pose and the front edge the current one, each
        // offset by half the width along the wheel's right axis.
        vertices[startVert + 0] = prevPos + prevRight * Width * 0.5f;
        vertices[startVert + 1] = prevPos	+	prevRight * Width * -0.5f;
        vertices[startVert + 2] = position + right * Width * 0.5f;
        vertices[startVert + 3] = position + right * Width * -0.5f;

        uv[startVert + 0] = new Vector2(uvPos, 1f);
        uv[startVert + 1] = new Vector2(uvPos, 0f);

        // u advances by distance over Lenght, so the texture repeats every Lenght units. Example:
        // u 0.8 plus a 0.5 step gives the front edge 1.3, and the next quad starts at 0.3.
        uvPos += dist / Lenght;
        uv[startVert + 2] = new Vector2(uvPos, 1f);
        uv[startVert + 3] = new Vector2(uvPos, 0f);

        uvPos = Mathf.Repeat(uvPos, 1f);

        index = (index + 1) % Steps;
    }

    private void UpdateMesh()
    {
        mesh.vertices = vertices;
        mesh.colors = colors;
        mesh.uv = uv;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds(); 
    }

    protected void OnTriggerStay(Collider collider)
    {
        colliding = true;
    }
}
