using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Per-image slice and animation data of the enemy images (master table lm_object_image_slice).
/// Images: "object_<id>_0" entry, "_1" loop, "_2" explode, each a sheet of equal frames.
/// </summary>
public class ObjectImageSliceManage : Singleton<ObjectImageSliceManage>
{
	private class SliceInfo
	{
		public int width;
		public int height;
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public byte[] animWait = new byte[] { DEFAULT_ANIM_WAIT, DEFAULT_ANIM_WAIT, DEFAULT_ANIM_WAIT };
		public float collRadius = 0.5f;
		public Vector2 collOffset = Vector2.zero;
		public Vector2 pivotMove = Vector2.zero;
	}

	private const byte DEFAULT_ANIM_WAIT = 4;
	private const int ANIM_NUM = 3;

	// used for an image without a row: one square frame as high as the sheet
	private static readonly SliceInfo DEFAULT_INFO = new SliceInfo();

	private Dictionary<uint, SliceInfo> _sliceInfo = new Dictionary<uint, SliceInfo>();

	/// <summary>
	/// Reads the slice data from the local DB.
	/// </summary>
	public void setSliceData()
	{
		_sliceInfo.Clear();
		DataTable table = Singleton<LocalDataBase>.GetInstance().ExecuteQuery("SELECT * FROM lm_object_image_slice");
		foreach (DataRow row in table.Rows) {
			SliceInfo info = new SliceInfo();
			info.width = Convert.ToInt32(row["width"]);
			info.height = Convert.ToInt32(row["height"]);
			info.pivot = new Vector2(Convert.ToSingle(row["pivot_x"]), Convert.ToSingle(row["pivot_y"]));
			for (int i = 0; i < ANIM_NUM; ++i) {
				info.animWait[i] = Convert.ToByte(row["anim_wait_" + i]);
			}
			info.collRadius = Convert.ToSingle(row["coll_radius"]);
			info.collOffset = new Vector2(Convert.ToSingle(row["coll_offset_x"]), Convert.ToSingle(row["coll_offset_y"]));
			info.pivotMove = new Vector2(Convert.ToSingle(row["pivot_move_x"]), Convert.ToSingle(row["pivot_move_y"]));
			_sliceInfo[Convert.ToUInt32(row["image_id"])] = info;
		}
	}

	/// <summary>
	/// Cuts the loaded sheets of one image into frames and keeps them in StockImageData under
	/// their texture names.
	/// </summary>
	public void KeepSliceObjectSprite(uint imageId, Dictionary<string, object> loadTexture)
	{
		SliceInfo info = getInfo(imageId);
		for (int i = 0; i < ANIM_NUM; ++i) {
			string key = "object_" + imageId + "_" + i;
			if (!loadTexture.ContainsKey(key)) {
				continue;
			}
			Texture2D texture = (Texture2D)loadTexture[key];
			int width = info.width;
			int height = info.height;
			if (info == DEFAULT_INFO) {
				height = texture.height;
				width = Mathf.Min(texture.height, texture.width);
			}
			Singleton<StockImageData>.GetInstance().keepSliceSprite(key, texture, width, height, info.pivot);
		}
	}

	/// <summary>
	/// Frames each image is shown; anim 0 entry, 1 loop, 2 explode.
	/// </summary>
	public byte getAnimWait(uint imageId, int anim)
	{
		return getInfo(imageId).animWait[anim];
	}

	public float getCollRadius(uint imageId)
	{
		return getInfo(imageId).collRadius;
	}

	public Vector2 getCollOffset(uint imageId)
	{
		return getInfo(imageId).collOffset;
	}

	public Vector2 getPivotMove(uint imageId)
	{
		return getInfo(imageId).pivotMove;
	}

	private SliceInfo getInfo(uint imageId)
	{
		SliceInfo info;
		return _sliceInfo.TryGetValue(imageId, out info) ? info : DEFAULT_INFO;
	}
}
