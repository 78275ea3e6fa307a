/*
 * Keeps image data in one shared instance: two name-keyed dictionaries of loaded sprite and
 * texture objects, and a cache of sprite lists cut from textures by Common.sliceTexture2D. Each
 * set call replaces its dictionary with a copy of the caller's. Getters look entries up by name.
 * clear empties and drops all three, and free calls clear before Free on the singleton base.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ストックした画像のデータ
/// </summary>
public class StockImageData : Singleton<StockImageData> {
	private Dictionary<string, object> loadSpriteData = null;
	private Dictionary<string, object> loadTextureData = null;
	private Dictionary<string, List<Sprite>> _sliceSpriteDic = null;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public StockImageData() {
	}

	/// <summary>
	/// スプライトを切り抜いて、保持する
	/// </summary>
	public void keepSliceSprite( string name, Texture2D texture, int width, int height, Vector2 pov ) {
		// Slicing happens on every call, so calling again with the same name replaces the stored
		// list rather than adding to it.
		List<Sprite> spriteList = Common.sliceTexture2D( texture, width, height, pov );
		if( _sliceSpriteDic == null ) _sliceSpriteDic = new Dictionary<string, List<Sprite>>();
		if( !_sliceSpriteDic.ContainsKey( name ) ) {
			_sliceSpriteDic.Add( name, spriteList );
		} else {
			_sliceSpriteDic[name] = spriteList;
		}
	}

	/// <summary>
	/// 保持データセット
	/// </summary>
	public Dictionary<string, object> setLoadSpriteData( Dictionary<string, object> dic ) {
		// Copies the entries, so later changes to the caller's dictionary leave the stored one
		// unchanged; the copy is what is returned.
		loadSpriteData = new Dictionary<string, object>( dic );
		return loadSpriteData;
	}

	/// <summary>
	/// 保持データセット
	/// </summary>
	public Dictionary<string, object> setLoadTextureData( Dictionary<string, object> dic ) {
		loadTextureData = new Dictionary<string, object>( dic );
		return loadTextureData;
	}

	/// <summary>
	/// 切り抜いたスプライトを取得
	/// </summary>
	public List<Sprite> getSliceSprite( string name ) {
		List<Sprite> spriteList = null;
		if( _sliceSpriteDic != null && _sliceSpriteDic.ContainsKey( name ) ) {
			spriteList = _sliceSpriteDic[name];
		}
		return spriteList;
	}
	
	/// <summary>
	/// 保持データ取得
	/// </summary>
	public object getLoadSpriteData( string name ) {
		// A missing name is only logged here; the indexer below still throws KeyNotFoundException,
		// as it does when nothing was set.
		if( !loadSpriteData.ContainsKey( name ) ) {
			DebugLogger.LogError( "error", name + " は保持されていない" );
		}
		return loadSpriteData[name];
	}

	/// <summary>
	/// 保持データ取得
	/// </summary>
	public object getLoadTextureData( string name ) {
		return loadTextureData[name];
	}
	
	/// <summary>
	/// テクスチャのクリア
	/// </summary>
	public void clearTexture () {
		// Needs a prior setLoadTextureData; after this, getLoadTextureData needs another set call
		// before it can be used.
		loadTextureData.Clear();
		loadTextureData = null;
	}
	
	/// <summary>
	/// クリア 
	/// </summary>
	public void clear() {
		// map
		if( loadSpriteData != null ) {
			loadSpriteData.Clear();
		}
		if( loadTextureData != null ) {
			loadTextureData.Clear();
		}
		
		// slice
		if( _sliceSpriteDic != null ) {
			// The lists are emptied in place, so a caller still holding a list from getSliceSprite
			// sees it empty afterwards.
			foreach( KeyValuePair<string, List<Sprite>> pair in _sliceSpriteDic ) {
				pair.Value.Clear();
			}
			_sliceSpriteDic.Clear();
		}

		loadSpriteData = null;
		loadTextureData = null;
		_sliceSpriteDic = null;
	}

	/// <summary>
	/// Free this instance.
	/// </summary>
	public void free() {
		clear();
		Free();
	}
}
