/*
 * Draws a single-triangle radar graph on this object's mesh, scaling each vertex from the centre
 * by a stored value. Awake builds the mesh with every value at 1, and setGraphValue later replaces
 * the vertex positions.
 */
using UnityEngine;
using System;


	[RequireComponent (typeof(MeshFilter))]
	[RequireComponent (typeof(MeshRenderer))]

	public class McPetStatusGraph : FensalixUIBaseObject {
	private Vector3[] vecticles;
	/// <summary>
	/// Must be set before Awake runs. With (200, 200) and all values 1, the vertices come out at
	/// (0, 100), (86.6, -50) and (-86.6, -50), which are 30 degrees below the horizontal.
	/// </summary>
	public Vector2 size;
	private float[] value;

	public void Awake(){
		var mf = GetComponent<MeshFilter>();		// MeshFilter取得
		Mesh m = new Mesh ();
		mf.mesh = m;
		value = new float[]{1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f};

		vecticles = new Vector3[]{
				new Vector3(0f, size.y * 0.5f * value [0], 0f),
				new Vector3(size.x * 0.5f * Mathf.Cos((float)(Math.PI / 6.0f)) * value [1], size.y * - 0.5f * Mathf.Sin((float)(Math.PI / 6.0f)) * value [1], 0f),
				new Vector3(size.x * - 0.5f * Mathf.Cos((float)(Math.PI / 6.0f)) * value [4], size.y * - 0.5f * Mathf.Sin((float)(Math.PI / 6.0f)) * value [2], 0f)
			}; 

		int[] triangles = new int[]{
			0,1,2,
			};
			

		m.vertices = vecticles;
		m.triangles = triangles;
		
		Vector2[] uvlist = new Vector2[m.vertices.Length];
		
		for (int i = 0; i < uvlist.Length; i++) {
			uvlist[i] = new Vector2(m.vertices[i].x, m.vertices[i].z);
		}

		m.uv = uvlist;
		mf.mesh.RecalculateNormals();
		m.RecalculateBounds ();
		m.Optimize ();
	}

	void Start () {

	}

	/// <summary>
	/// Unboxes the first four arguments as float, so it needs at least four boxed floats; a boxed
	/// int makes the cast throw. Only the vertex positions are replaced, and the triangle and UVs
	/// are kept.
	/// </summary>
	public void setGraphValue(params object[] obj){
		var mf = GetComponent<MeshFilter>();		// MeshFilter取得
		var m = mf.mesh;

		this.value[0] = (float) obj [0];
		this.value[1] = (float) obj [1];
		this.value[2] = (float) obj [2];
		this.value[3] = (float) obj [3];

		vecticles = new Vector3[]{
				new Vector3(0f, size.y * 0.5f * value [0], 0f),
				new Vector3(size.x * 0.5f * Mathf.Cos((float)(Math.PI / 6.0f)) * value [1], size.y * - 0.5f * Mathf.Sin((float)(Math.PI / 6.0f)) * value [1], 0f),
				new Vector3(size.x * - 0.5f * Mathf.Cos((float)(Math.PI / 6.0f)) * value [2], size.y * - 0.5f * Mathf.Sin((float)(Math.PI / 6.0f)) * value [2], 0f)
			}; 

		m.vertices = vecticles;

	}
}
