/*
 * Renders a progress bar as a single quad mesh built from GUIWidget's local corners, using a
 * runtime copy of the source material that carries the foreground texture. Setting Value clamps it
 * to 0..100 and invalidates the bar. The next Update then rebuilds the quad, moving one edge
 * toward the other by the fill fraction along the chosen axis and direction.
 */
using UnityEngine;

public class GUIProgressBar : GUIWidget {
	[SerializeField]
	private bool mVertical;
	[SerializeField]
	private bool mReverseDirection;
	[SerializeField]
	[Range(0, 100)]
	private float mValue;
	[SerializeField]
	private Texture mForegroundTexture;

	[SerializeField]
	private Material mSourceMaterial;
	private Material mMaterial;

	private Mesh mMesh;
	private MeshFilter mMeshFilter;
	private MeshRenderer mMeshRenderer;

	private bool isMeshValid = false;

	protected float mOriginalWidth;
	protected float mOriginalHeight;
	
	public float Value {
		get {
			return mValue;
		}

		set {
			mValue = value;
			if (mValue > 100)
				mValue = 100;
			if (mValue < 0)
				mValue = 0;

			Invalidate();
		}
	}

	protected override void Invalidate() {
		isMeshValid = false;
		// Update writes into the array returned by localCorners, so the base flag must also be
		// cleared so that full-size corners are rebuilt before the next fill.
		base.Invalidate();
	}

	void OnGUI() {
	}

	void Awake() {
		if (mMeshFilter == null) {
			mMeshFilter = gameObject.GetComponent<MeshFilter>();
		}
		if (mMeshFilter == null) {
			mMeshFilter = gameObject.AddComponent<MeshFilter>();
		}

		mMesh = new Mesh();
		mMesh.MarkDynamic();
		mMeshFilter.mesh = mMesh;

		mMaterial = new Material(mSourceMaterial);
		mMaterial.mainTexture = mForegroundTexture;

		if (mMeshRenderer == null) {
			mMeshRenderer = gameObject.GetComponent<MeshRenderer>();
		}
		if (mMeshRenderer == null) {
			mMeshRenderer = gameObject.AddComponent<MeshRenderer>();
			mMeshRenderer.enabled = true;
		}

		mMeshRenderer.sharedMaterials = new Material[] {mMaterial};
	}

	/// <summary>
	/// The mesh and material were created in Awake, so they are destroyed here.
	/// </summary>
	void OnDestroy() {
		Destroy(mMesh);
		Destroy(mMaterial);
	}

	void Update() {
		if (!isMeshValid) {
			mMesh.Clear();

			Vector3[] vertices = localCorners;

			// Corners are 0 bottom-left, 1 top-left, 2 top-right and 3 bottom-right. A centred
			// width of 200 at Value 25 fills 50, moving the right edge from 100 to -50.
			if (mVertical) {
				float lenght = vertices[1].y - vertices[0].y;
				lenght *= Value / 100f;

				if (mReverseDirection)
				{
					vertices[0].y = vertices[1].y - lenght;
					vertices[3].y = vertices[1].y - lenght;
				}
				else
				{
					vertices[1].y = vertices[0].y + lenght;
					vertices[2].y = vertices[0].y + lenght;
				}

			}
			else 
			{
				float lenght = vertices[3].x - vertices[0].x;
				lenght *= Value/100f;

				if (mReverseDirection)
				{
					vertices[0].x = vertices[2].x - lenght;
					vertices[1].x = vertices[2].x - lenght;
				}
				else
				{
					vertices[2].x = vertices[0].x + lenght;
					vertices[3].x = vertices[0].x + lenght;
				}
			}

			mMesh.vertices = vertices;
			// The UVs cover the full texture, so the whole image is stretched over the filled
			// part.
			mMesh.uv = new Vector2[]{
				new Vector2(0, 0), 
				new Vector2(0, 1), 
				new Vector2(1, 1),
				new Vector2(1, 0)
			};
			mMesh.triangles = new int[]{0, 1, 2, 0, 2, 3};
			mMesh.RecalculateNormals();

			isMeshValid = true;
		}
	}
	
}
