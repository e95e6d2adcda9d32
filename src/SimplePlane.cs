/*
 * Builds a single quad mesh in Awake and assigns it to the MeshFilter; ExecuteInEditMode makes
 * this run in the editor as well. CreateMesh lays out four corners in the XY or XZ plane from
 * XSize and YSize, centres them on the origin, and gives each corner a UV from the unit square
 * offset by the shift fields. Normals are computed only when needNormals is set.
 */
using UnityEngine;

[AddComponentMenu("Lightless/Simple Plane")]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class SimplePlane : MonoBehaviour {

	public float XSize;
	public float YSize;

	public Finding Orientation;

	[System.Serializable]
	public class Shifts {
		public float leftShift;
		public float rightShift;
		public float topShift;
		public float bottomShift;
	}

	public Shifts textureShifts;
    public bool needNormals = false;

	public enum Finding {
		XY,
		ZX
	}

	void Awake () {

		MeshFilter mf = GetComponent<MeshFilter>();

		mf.mesh = CreateMesh();
	
	}

	Mesh CreateMesh() {

		Vector2 sizes = new Vector2(XSize,YSize);

		Rect uvR = Rect.MinMaxRect(0,0,1,1);


		// Half of each size; the Vector2 becomes a Vector3 with z 0. For example, XSize 4 and
		// YSize 2 give (2, 1, 0).
		Vector3 orVec = Vector2.Scale(new Vector2(0.5f,0.5f),sizes);


		Vector3[] verts;
		if (Orientation == Finding.XY) { // xy
			verts = new Vector3[] {
				new Vector3(0,0,0),
				new Vector3(0,sizes.y,0),
				new Vector3(sizes.x,sizes.y,0),
				new Vector3(sizes.x,0,0),
			};
		} else { // xz
			verts = new Vector3[] {
				new Vector3(0,0,0),
				new Vector3(0,0,sizes.y),
				new Vector3(sizes.x,0,sizes.y),
				new Vector3(sizes.x,0,0),
			};
			// In XZ the second size lies along z, so the centre offset moves there: (2, 1, 0)
			// becomes (2, 0, 1).
			orVec.Set(orVec.x,0,orVec.y);
		}

		for (int i = 0; i < verts.Length; i++) {
			// Centres the quad: with sizes 4 and 2 in XY, corner (4, 2, 0) becomes (2, 1, 0).
			verts[i] -= orVec;
		}

		// V is flipped against the unit square: corner 0 at the bottom gets v = 1 - 1 = 0 and
		// corner 1 gets v = 1. Shifts are subtracted, so a left shift of 0.1 puts u at -0.1 on the
		// left edge.
		Vector2[] uvs = new Vector2[] {
			new Vector2(uvR.xMin - textureShifts.leftShift,1 - uvR.yMax - textureShifts.bottomShift),
			new Vector2(uvR.xMin - textureShifts.leftShift,1 - uvR.yMin - textureShifts.topShift),
			new Vector2(uvR.xMax - textureShifts.rightShift,1 - uvR.yMin - textureShifts.topShift),
			new Vector2(uvR.xMax - textureShifts.rightShift,1 - uvR.yMax - textureShifts.bottomShift),
		};

		// Two triangles 0-1-2 and 0-2-3 wound clockwise, so the face is visible from the side
		// its normal points to.
		int[] tris = new int[]{0,1,2,0,2,3};


		Mesh m = new Mesh(){ vertices = verts, uv = uvs, triangles = tris };
        if(needNormals)
		    m.RecalculateNormals();

		return m;
	}
}
