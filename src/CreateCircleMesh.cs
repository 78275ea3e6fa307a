/*
 * Builds a flat fan-shaped mesh in the XY plane around the object's origin and shows, hides or
 * fades it by changing the alpha of its first material. Awake adds a MeshFilter and MeshRenderer
 * and loads the hole material. makeMesh sets the sweep angle, radius and colour, and it rebuilds
 * the vertices, triangles and UVs. The display methods all tint _meshMaterial, which only makeMesh
 * fills, so the mesh has to be built with positive degree and range first. on and off switch the
 * colour at once, while feadIn and feadOut run frame-by-frame coroutines. Each of them first stops
 * any running coroutine, and _displayFlg turns repeated calls into no-ops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CreateCircleMesh : MonoBehaviour {

	private float degree;
	/// <summary>
	/// Angular width of one triangle of the fan; at 3.6 degrees a full 360-degree circle uses 100
	/// slices.
	/// </summary>
	private float intervalDegree = 3.6f;
	/// <summary>
	/// Start angle that centres the sweep on 90 degrees (the +Y axis); for a 60-degree sweep it is
	/// 60, so the fan spans 60 to 120 degrees.
	/// </summary>
	private float beginOffsetDegree;
	private float radius = 1.0f;

	private bool _displayFlg;

	private new Mesh mesh;
	private MeshFilter meshFilter;
	private MeshRenderer _meshRenderer;
	private Material[] _meshMaterial;

	private Color _meshColor;
	private float _maxAlpha = 1f;
	
	private Vector3[] vertices;
	private int[] triangles;
	private Vector2[] uvs;
	/// <summary>
	/// UVs lie on a circle of radius 0.5 around (0.5, 0.5), so the texture's inscribed circle maps
	/// onto the fan whatever the mesh radius is.
	/// </summary>
	private float uvRadius = 0.5f;
	private Vector2 uvCenter = new Vector2(0.5f, 0.5f);
	private float beginDegree;
	private float endDegree;
	private float beginRadian;
	private float endRadian;
	private float currentIntervalDegree;
	private float limitDegree;
	private int count;
	/// <summary>
	/// Slice count the arrays were last sized for; makeMesh reallocates them only when the new
	/// count differs.
	/// </summary>
	private int lastCount;
	private float beginCos;
	private float beginSin;
	private float endCos;
	private float endSin;
	private int beginNumber;
	private int endNumber;
	private int triangleNumber;

	// Use this for initialization
	void Awake () {
		mesh = new Mesh();
		meshFilter = gameObject.AddComponent(typeof(MeshFilter)) as MeshFilter;
		_meshRenderer = gameObject.AddComponent(typeof(MeshRenderer)) as MeshRenderer;

		_meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		_meshRenderer.receiveShadows = true;
		// Reading material gives this renderer its own instance, so the SetFloat calls below do
		// not change the shared asset.
		_meshRenderer.material = Resources.Load<Material>("Materials/AreaHole");
		// These are only defaults; the six-argument makeMesh overwrites both values.
		_meshRenderer.material.SetFloat("_HoleSize0", 0.45f);
		_meshRenderer.material.SetFloat("_BlurThick0", 0.68f);
		_meshRenderer.useLightProbes = false;
		_meshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
		_displayFlg = false;
	}

	//表示
	public void on(){
		if (_displayFlg)
			return;
		StopAllCoroutines ();
		if (_meshMaterial != null) {
			// Until makeMesh has run with a positive degree and range, _meshMaterial is null, so
			// the colour is not set; mesh itself is never null after Awake.
			_meshMaterial[0].color = _meshColor;
		}
		_displayFlg = true;
	}

	//非表示
	public void off(){
		if (!_displayFlg)
			return;
		StopAllCoroutines ();
		if (_meshMaterial != null) {
			_meshMaterial[0].color = Color.clear;
		}
		_displayFlg = false;
	}

	//色変更
	public void changeColor(Color tex_col){
		// The alpha is capped at _maxAlpha; while hidden, the colour is only stored and is applied
		// on the next on.
		if (tex_col.a > _maxAlpha) {
			tex_col.a = _maxAlpha;
		}
		_meshColor = tex_col;
		if (_meshMaterial != null && _displayFlg) {
			_meshMaterial[0].color = _meshColor;
		}
	}

	//フェードイン
	public void feadIn(){
		if (_displayFlg)
			return;
		if (mesh != null) {
			StopAllCoroutines ();
			StartCoroutine (fadeInCor ());
		}
		_displayFlg = true;
	}

	//フェードアウト
	public void feadOut(){
		if (!_displayFlg)
			return;
		if (mesh != null) {
			StopAllCoroutines ();
			StartCoroutine (fadeOutCor ());
		}
		_displayFlg = false;
	}

	//フェードイン処理
	private IEnumerator fadeInCor() {
		//色、透過設定取得
		Color color;
		float alpha;
		color = _meshColor;
		color.a = 0f;
		alpha = 0f;

		//加算する透過値設定
		float add_alpha = _maxAlpha / 5f;

		//スケール設定
		Vector3 base_scale;
		Vector3 scale;
		Vector3 add_scale;
		base_scale = transform.localScale;
		scale = base_scale;
		scale.x -= 0.2f;
		scale.y -= 0.2f;
		scale.z -= 0.2f;
		add_scale = new Vector3 (0.04f, 0.04f, 0.04f);
		transform.localScale = scale;

		while (alpha < _maxAlpha) {
			// The colour is written before it is increased, so the first frame shows alpha 0 and
			// the last value is written after the loop.
			_meshMaterial[0].color = color;
			alpha += add_alpha;
			if (alpha > _maxAlpha) {
				alpha = _maxAlpha;
			}
			color.a = alpha;
			scale += add_scale;
			transform.localScale = scale;
			yield return null;
		}
		//念のため色再設定
		_meshMaterial[0].color = color;
		transform.localScale = base_scale;
	}

	//フェードアウト処理
	private IEnumerator fadeOutCor() {
		// The fade-out starts from the material's current alpha rather than from _meshColor, so a
		// fade-in that is cut short fades down from wherever it reached; steps of a tenth of
		// _maxAlpha take about ten frames from full.
		Color color = _meshMaterial [0].color;
		float alpha = color.a;

		float sub_alpha = _maxAlpha / 10f;

		while (alpha > 0f) {
			alpha -= sub_alpha;
			if (alpha < 0f) {
				alpha = 0f;
			}
			color.a = alpha;

			_meshMaterial [0].color = color;
			yield return null;
		}
	}

	//メッシュ作成
	public void makeMesh(float deg , float range , Color tex_col , float hole_size , float blur_thick , float max_alpha){
		_meshRenderer.material.SetFloat ("_HoleSize0", hole_size);
		_meshRenderer.material.SetFloat ("_BlurThick0", blur_thick);
		// _maxAlpha is stored before the call so that the three-argument overload caps the colour
		// with the new limit.
		_maxAlpha = max_alpha;
		makeMesh (deg, range, tex_col);
	}

	//メッシュ作成
	public void makeMesh(float deg , float range , Color tex_col){
		degree = deg;
		beginOffsetDegree = 90f - degree * 0.5f;
		radius = range;

		//透過は再設定
		if (tex_col.a > _maxAlpha) {
			tex_col.a = _maxAlpha;
		}

		// On a non-positive angle or radius, degree, beginOffsetDegree and radius are already
		// updated, but no mesh is built and the material is not touched.
		if (range <= 0f || deg <= 0f)
			return;

		//矢印マテリアル
		_meshMaterial = _meshRenderer.materials;
		//念のためにマテリアルの色はクリア
		_meshMaterial[0].color = Color.clear;
		_meshColor = tex_col;
		currentIntervalDegree = Mathf.Abs(intervalDegree);
		// Example: deg 60 gives 60 / 3.6 = 16.67, truncated to 16; the remainder is not zero, so
		// count becomes 17 and the last slice is clamped short.
		count = ((int)(Mathf.Abs(degree) / currentIntervalDegree));
		//切るのは駄目
		if (degree % intervalDegree != 0)
		{
			count ++;
		}
		if (degree < 0)
		{
			currentIntervalDegree = -currentIntervalDegree;
		}

		if (lastCount != count) {
			// Clearing drops the old triangles, so assigning a shorter vertex array later does not
			// leave indices pointing past its end.
			mesh.Clear ();

			//いったん配列確保
			vertices = new Vector3[count * 2 + 1];
			triangles = new int[count * 3];
			uvs = new Vector2[count * 2 + 1];
			
			//変わらない部分を指定
			vertices [0] = Vector3.zero;
			uvs [0] = uvCenter;
			lastCount = count;
		}

		//メッシュ作成
		beginDegree = beginOffsetDegree;
		limitDegree = degree + beginOffsetDegree;
		for(int i = 0; i < count; i ++){
			endDegree = beginDegree + currentIntervalDegree;
			if(degree > 0){
				// Clamps the last slice so the fan ends exactly at degree + beginOffsetDegree
				// instead of a whole interval further.
				if(endDegree > limitDegree){
					endDegree = limitDegree;
				}
			}else{
				if(endDegree < limitDegree){
					endDegree = limitDegree;
				}
			}
			beginRadian = Mathf.Deg2Rad * beginDegree;
			endRadian = Mathf.Deg2Rad * endDegree;
			beginCos = Mathf.Cos(beginRadian);
			beginSin = Mathf.Sin(beginRadian);
			endCos = Mathf.Cos(endRadian);
			endSin = Mathf.Sin(endRadian);
			beginNumber = i * 2 + 1;
			endNumber = i * 2 + 2;
			triangleNumber = i * 3;

			//三角形を作る部分
			//v /v1 ＼v2      
			vertices [beginNumber].x = beginCos * radius;
			vertices [beginNumber].y = beginSin * radius;
			vertices [beginNumber].z = 0f;

			vertices [endNumber].x = endCos * radius;
			vertices [endNumber].y = endSin * radius;
			vertices [endNumber].z = 0f;

			triangles [triangleNumber] = 0;
			// The index order is swapped for negative sweeps so the triangles keep the same
			// winding as positive ones.
			if (degree > 0) {
				triangles [triangleNumber + 1] = endNumber;
				triangles [triangleNumber + 2] = beginNumber;
			}else{
				triangles [triangleNumber+1] = beginNumber;
				triangles [triangleNumber+2] = endNumber;
			}
			//UVも指定しないと駄目かな？
			if (radius > 0f) {
				uvs [beginNumber].x = beginCos * uvRadius + uvCenter.x;
				uvs [beginNumber].y = beginSin * uvRadius + uvCenter.y;

				uvs [endNumber].x = endCos * uvRadius + uvCenter.x;
				uvs [endNumber].y = endSin * uvRadius + uvCenter.y;
			}else{
				uvs [beginNumber].x = -beginCos * uvRadius + uvCenter.x;
				uvs [beginNumber].y = -beginSin * uvRadius + uvCenter.y;
				
				uvs [endNumber].x = -endCos * uvRadius + uvCenter.x;
				uvs [endNumber].y = -endSin * uvRadius + uvCenter.y;
			}

			beginDegree += currentIntervalDegree;
		}

		//いちいち再代入しないと反映されない
		mesh.vertices = vertices;
		// Triangles are assigned after vertices so that their indices are checked against the new
		// vertex count.
		mesh.triangles = triangles;
		mesh.uv = uvs;
		mesh.RecalculateNormals ();
		mesh.RecalculateBounds ();

		//これでこのオブジェクト内にmeshがあることを
		meshFilter.sharedMesh = mesh;
		meshFilter.sharedMesh.name = "CircleMesh";
	}
}
