/*
 * Draws a flat, filled fan mesh of 120 rim vertices around a centre vertex left at the origin, and
 * rebuilds it every frame. Start finds or adds the mesh components and builds the index and UV
 * arrays once. Each Update then eases the squash factor yabianxishu back to 1, recomputes the rim
 * from radius, yabianxishu and the rotation xuanzhuan, and pushes the arrays into the mesh.
 */
using UnityEngine;

public class BallDrawer : MonoBehaviour
{

    private Mesh mesh;
    private MeshFilter meshFilter;
    private Renderer meshRenderer;
    private Vector3[] meshVerts;
    private Vector2[] meshUVs;
    private int[] meshIndices;
    private float ballWorldZ;

    public float xuanzhuan;
    public float radius = 0.6f;
    public float yabianxishu = 1f;

// Use this for initialization
	void Start ()
	{
	    ballWorldZ = Camera.main.nearClipPlane + 1;
        InitMeshComponent();
        InitMeshData();
	}

    /// <summary>
    /// 初始化MeshFilter和Mesh的组件
    /// </summary>
    private void InitMeshComponent()
    {
        if (meshFilter == null)
        {
            meshFilter = GetComponent<MeshFilter>();
        }
        if (meshFilter == null)
        {
            meshFilter = gameObject.AddComponent<MeshFilter>();
        }

        if (meshRenderer == null)
        {
            meshRenderer = gameObject.GetComponent<MeshRenderer>();
        }
        if (meshRenderer == null)
        {
            meshRenderer = gameObject.AddComponent<MeshRenderer>();
        }

        mesh = new Mesh();
        mesh.name = "Ball Mesh";
        mesh.MarkDynamic ();
        mesh.hideFlags = HideFlags.None;
        meshFilter.mesh = mesh;

        Material mt = Resources.Load("Material/Ball") as Material;
        meshRenderer.material = mt;
    }

    /// <summary>
    /// 初始化Mash相关数据
    /// </summary>
    private void InitMeshData()
    {
        if (meshVerts != null)
        {
            return;
        }

        meshVerts = new Vector3[2 * 120 + 1];
        meshIndices = new int[ 3 * 120];
        meshUVs = new Vector2[meshVerts.Length];

        int indiceIndex = 0;
        for (int i = 0; i < 120; i++)
        {  
            indiceIndex = i * 3;
            meshIndices[indiceIndex] = 0;
            // Triangle i is (0, i+2, i+1), and the last one wraps to (0, 1, 120), which closes the
            // fan; for i = 0 that gives (0, 2, 1).
            meshIndices[indiceIndex + 1] = (i == 119) ? 1 : i + 2;
            meshIndices[indiceIndex + 2] = i + 1;
        }

        Vector3 center = Vector3.one * 0.5f;
        meshUVs[0] = center;
        for (int i = 0; i < 60; i++)
        {
            Vector3 roundPos = MathUtil.RotateRound(Vector2.up, i * 3);
            roundPos = roundPos.normalized * 0.5f;
            meshUVs[i + 1] = roundPos + center;
            // UV i+61 is UV i+1 mirrored through the centre (0.5, 0.5), so the 60 loop passes fill
            // all 120 rim UVs on a circle of radius 0.5.
            meshUVs[i + 60 + 1] = -roundPos + center;
        }
    }
	
	void CalculateVerts()
	{
	    for (int i = 0; i < 120; i++)
	    {
	        float angle = i*3 + xuanzhuan;
            Vector3 roundPos = MathUtil.RotateRound(Vector2.up, angle);
	        // x is scaled by yabianxishu and y by 2 - yabianxishu, so one axis widens as the other
	        // narrows; with radius 0.6 and yabianxishu 0.8 a point's x is multiplied by 0.48 and
	        // its y by 0.72.
	        roundPos.x *= yabianxishu*radius;
            roundPos.y *= (2f-yabianxishu) * radius;
            roundPos = MathUtil.RotateRound(roundPos, xuanzhuan);
	        int pos = i + 1;
	        if (pos > 120)
	        {
	            pos = pos - 120;
	        }
            meshVerts[pos] = roundPos;
	    }
	}


    void Update()
    {
        // Moves yabianxishu 0.1 per frame toward 1 and snaps it to 1 once it lies within 0.9 to
        // 1.1; a value of 0.5 takes about four steps and then snaps.
        if (yabianxishu < 0.9f)
        {
            yabianxishu += 0.1f;
        }
        else if (yabianxishu > 1.1f)
        {
            yabianxishu -= 0.1f;
        }
        else
        {
            yabianxishu = 1f;
        }
		
		
        CalculateVerts();
        ResetMesh();
    }

    /// <summary>
    /// 刷新Mesh
    /// </summary>
    private void ResetMesh()
    {
        mesh.Clear(true);
        // Vertices are assigned before triangles because Unity checks triangle indices against the
        // current vertex count.
        mesh.vertices = meshVerts;
        mesh.uv = meshUVs;
        mesh.triangles = meshIndices;
        mesh.RecalculateBounds();
    }
}
