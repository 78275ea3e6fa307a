/*
 * Loads particle prefabs from Resources and gives their renderers a tag, sorting values and
 * materials, and holds the string keys used with PlayerPrefs. A caller passes one or more particle
 * names to loadParticle. getMaterialNames turns each name into a list of material names, and
 * loadMaterial loads each material and swaps in its texture from StockImageData. setPrefabMaterial
 * then writes the tag, sorting layer and order, and assigns the materials to the prefab's children
 * by their names. Materials are gathered in a dictionary keyed by name, so each is loaded once per
 * call. The PlayerPrefsKey constants are used as keys and must stay distinct from one another.
 */
using UnityEngine;
using System.Collections.Generic;
//=============================================================================
//=============================================================================
/// <summary>
/// プロジェクト専用共通クラス
/// このクラスのメソッドのみをPublicにして使用いてください
/// </summary>
public class PjCommon
{
	//=========================================================================
	//=========================================================================
	/// <summary>
	/// パーティクル名にて、鑑賞するマテリアル名の配列を返します
	/// </summary>
	/// <returns>鑑賞対象マテリアル名（拡張子抜き名称）。マテリアルファイルはResourcesフォルダ内の各マテリアルフォルダ内に存在する必要があります</returns>
	/// <param name="particle_name">Particle name.</param>
	private static string[] getMaterialNames( string particle_name )
	{
		// Each branch maps one particle name to the materials its prefab's children use.
		// loadParticle loads every name listed here from Materials/ and, unless the name contains
		// glow, also looks it up in StockImageData as texture_ plus the name.
		string[] materials;

		// Comparisons are exact and case-sensitive, so Coin does not match and falls through to
		// the default glow00 list.
		if( particle_name == "coin" )
		{
			materials = new string[]{ "coin00", "krkr00", "glow00" };
		}
		else if( particle_name == "bomb" )
		{
			// This is the same list as player_bomb below: the two particles share materials but
			// load separate prefabs.
			materials = new string[]{ "hahen00", "bomb00", "glow00" };
		}
		else if( particle_name == "hit001" )
		{
			// The hit variants share flash00, slash00 and kemu01 and differ in the rest. The order
			// within a list only sets load order, because setPrefabMaterial matches materials by
			// child name, not by position.
			materials = new string[]{ "hahen00", "bomb00", "glow00", "flash00", "slash00", "kemu01" };
		}
		else if( particle_name == "hit011" )
		{
			materials = new string[]{ "fire00", "glow00", "kemu00", "hahen00", "flash00", "slash00", "kemu01" };
		}
		else if( particle_name == "hit012" )
		{
			materials = new string[]{ "kemu00", "glow00", "krkr00", "flash00", "hahen00", "slash00", "kemu01" };
		}
		else if( particle_name == "hit013" )
		{
			materials = new string[]{ "thunder00", "glow00", "flash00", "hahen00", "slash00", "kemu01" };
		}
		else if( particle_name == "kemu" )
		{
			materials = new string[]{ "kemu00", "glow00" };
		}
		else if( particle_name == "resultcoins" )
		{
			materials = new string[]{ "coin00", "krkr00" };
		}
		else if( particle_name == "mzlflash" )
		{
			materials = new string[]{ "mzlflash00", "glow00" };
		}
		else if( particle_name == "contact" )
		{
			// A one-element list still goes through the dictionary path in loadParticle, and
			// glow00 is loaded without a texture swap.
			materials = new string[]{ "glow00" };
		}
		else if( particle_name == "cartridge" )
		{
			materials = new string[]{ "cartridge00" };
		}
		else if( particle_name == "player_bomb" )
		{
			materials = new string[]{ "hahen00", "bomb00", "glow00" };
		}
		else if( particle_name == "wave_trigger" )
		{
			materials = new string[]{ "glow00", "kemu01" };
		}
		else if( particle_name == "treasure" )
		{
			materials = new string[]{ "glow00", "krkr00" };
		}
		else if( particle_name == "treasure_big" )
		{
			materials = new string[]{ "glow00", "krkr00" };
		}
		else if( particle_name == "fever00" )
		{
			materials = new string[]{ "krkr00" };
		}
		else if( particle_name == "usegold" )
		{
			materials = new string[]{ "coin00" };
		}
		else if( particle_name == "lvup" )
		{
			materials = new string[]{ "yaji00","flash00","krkr00" };
		}
	    else if ( particle_name == "title" )
	    {
	        materials = new string[] { "coin00", "krkr00" };
	    }
		else
		{
			// Any name not matched above, including null, gets glow00 alone. An unlisted particle
			// therefore loads only if its children use glow00 or match none of the names
			// setPrefabMaterial tests.
			materials = new string[]{ "glow00" };
		}

		return materials;
	}

	//=========================================================================
	//=========================================================================
	/// <summary>
	/// プレファブにマテリアル設定
	/// </summary>
	/// <param name="prefab">Prefab.</param>
	/// <param name="material_list">Material list.</param>
	/// <param name="tag_name">Tag name.</param>
	/// <param name="layer_name">Layer name.</param>
	/// <param name="layer_no">Layer no.</param>
	private static void setPrefabMaterial( ref GameObject prefab, Dictionary<string, Material> material_list, string tag_name, string layer_name, int layer_no )
	{
		// The root object must carry a Renderer; without one GetComponent returns null and the
		// next line throws. tag_name must be a tag defined in the project. The root renderer gets
		// tag and sorting values but no material from the table.
		Renderer prefab_renderer = prefab.GetComponent<Renderer>();
		prefab_renderer.tag = tag_name;
		prefab_renderer.sortingLayerName = layer_name;
		prefab_renderer.sortingOrder = layer_no;

		// Iterating a Transform visits direct children only. Renderers on grandchildren keep their
		// tag, sorting and material, and children without a Renderer are skipped.
		foreach( Transform child in prefab.transform )
		{
			Renderer child_renderer = child.GetComponent<Renderer>();
			if( child_renderer != null )
			{
				child_renderer.tag				= tag_name;
				child_renderer.sortingLayerName	= layer_name;
				child_renderer.sortingOrder		= layer_no;
				DebugLogger.Log("setPrefabMaterial : " + child.name);
				// Matching uses Contains on the child name and the first hit wins, so the order of
				// tests matters. mzlflash00 is tested before flash00 because a child named
				// mzlflash00 also contains flash00. A child whose name matches none of these keeps
				// its current material.
				if( child.name.Contains("coin00") )
				{
					// Each lookup throws KeyNotFoundException when getMaterialNames did not list that
					// material for this particle, so both tables must be kept in step.
					child_renderer.material = material_list[ "coin00" ];
				}
				else if( child.name.Contains("krkr00") )
				{
					child_renderer.material = material_list[ "krkr00" ];
				}
				else if( child.name.Contains("glow00") )
				{
					child_renderer.material = material_list[ "glow00" ];
				}
				else if( child.name.Contains("hahen00") )
				{
					child_renderer.material = material_list[ "hahen00" ];
				}
				else if( child.name.Contains("bomb00") )
				{
					child_renderer.material = material_list[ "bomb00" ];
				}
				else if( child.name.Contains("kemu00") )
				{
					child_renderer.material = material_list[ "kemu00" ];
				}
				else if( child.name.Contains("kemu01") )
				{
					child_renderer.material = material_list[ "kemu01" ];
				}
				else if( child.name.Contains("fire00") )
				{
					child_renderer.material = material_list[ "fire00" ];
				}
				else if( child.name.Contains("mzlflash00") )
				{
					child_renderer.material = material_list[ "mzlflash00" ];
				}
				else if( child.name.Contains("cartridge00") )
				{
					child_renderer.material = material_list[ "cartridge00" ];
				}
				else if( child.name.Contains("thunder00") )
				{
					child_renderer.material = material_list[ "thunder00" ];
				}
				else if( child.name.Contains("flash00") )
				{
					child_renderer.material = material_list[ "flash00" ];
				}
				else if( child.name.Contains("slash00") )
				{
					child_renderer.material = material_list[ "slash00" ];
				}
				else if( child.name.Contains("yaji00") )
				{
					child_renderer.material = material_list[ "yaji00" ];
				}
			}
		}
	}

	//=========================================================================
	//=========================================================================
	/// <summary>
	/// マテリアルを読込みメインテキスチャを変更して返却します
	/// </summary>
	/// <returns>マテリアル</returns>
	/// <param name="material_name">読込マテリアル名</param>
	public static Material loadMaterial( string material_name )
	{
		// The name is split into all but its last two characters and the last two, then rejoined
		// for the texture key. For example, coin00 gives set_texture_name coin, number_str 00 and
		// key texture_coin00. A name shorter than two characters makes Substring throw
		// ArgumentOutOfRangeException, and a null name throws on Length.
		int str_len = material_name.Length;
		string set_texture_name = material_name.Substring(0, str_len-2);
		string number_str = material_name.Substring(str_len-2, 2);
		// Resources.Load returns null when no asset exists at the path. The cast passes that null
		// on, and for non-glow names mat.mainTexture below then throws.
		Material mat = (Material)Resources.Load("Materials/" + material_name);
		// Names containing glow keep the texture stored in the material asset; every other
		// material gets its main texture replaced. The texture is set on the object Resources.Load
		// returned, with no copy made here.
		if( material_name.Contains("glow") == false )
		{
			// The cast to Texture2D throws InvalidCastException if StockImageData returns another
			// texture type, while a null result casts fine and clears the main texture.
			mat.mainTexture = (Texture2D)Singleton<StockImageData>.GetInstance().getLoadTextureData("texture_" + set_texture_name + number_str);
		}
		return mat;
	}

	//=========================================================================
	//=========================================================================
	/// <summary>
	/// パーティクルを読込みマテリアルを設定してゲームオブジェクトとして返却します
	/// </summary>
	/// <returns>パーティクルのゲームオブジェクト</returns>
	/// <param name="particle_name">パーティクル名</param>
	/// <param name="tag_name">パーティクルに設定するタグ名</param>
	/// <param name="layer_name">パーティクルに設定するレイヤー名</param>
	/// <param name="layer_no">パーティクルに設定する表示順序値</param>
	public static GameObject loadParticle( string particle_name, string tag_name, string layer_name, int layer_no = 0 )
	{
		// This is a per-call cache keyed by material name, so a name that appears twice in one
		// particle's list is loaded only once.
		Dictionary<string, Material> mat_list = new Dictionary<string, Material>();

		// This is the prefab asset from Resources/Prefabs/particle, not an instance. The tag,
		// sorting and materials below are written onto that asset, which is then returned. A
		// missing prefab yields null, and setPrefabMaterial then throws on GetComponent.
		GameObject prefab = (GameObject)Resources.Load("Prefabs/particle/" + particle_name);

		Material mat;
		string[] mat_names = getMaterialNames( particle_name );
		int mat_names_len = mat_names.Length;
		for( int i=0;i<mat_names_len;i++ )
		{
			if( mat_list.ContainsKey(mat_names[i]) == false )
			{
				mat = loadMaterial( mat_names[i] );
				mat_list.Add( mat_names[i], mat );
			}
		}

		// Every material must already be in mat_list before this call, because setPrefabMaterial
		// only reads from the dictionary and never loads.
		setPrefabMaterial( ref prefab, mat_list, tag_name, layer_name, layer_no );

		return prefab;
	}

	//=========================================================================
	//=========================================================================
	/// <summary>
	/// パーティクルを読込みマテリアルを設定してゲームオブジェクトリストとして返却します
	/// </summary>
	/// <returns>パーティクルのゲームオブジェクトリスト</returns>
	/// <param name="particle_name_array">パーティクル名配列</param>
	/// <param name="tag_name">パーティクルに設定するタグ名</param>
	/// <param name="layer_name">パーティクルに設定するレイヤー名</param>
	/// <param name="layer_no">パーティクルに設定する表示順序値</param>
	public static List<GameObject> loadParticle( string[] particle_name_array, string tag_name, string layer_name, int layer_no )
	{
		// One cache spans the whole batch. With coin and resultcoins, coin00 and krkr00 are loaded
		// for coin and reused for resultcoins. Each later prefab is matched against every material
		// loaded so far, not just its own list.
		List<GameObject> prefab_list = new List<GameObject>();

		Dictionary<string, Material> mat_list = new Dictionary<string, Material>();

		foreach( string particle_name in particle_name_array )
		{
			GameObject prefab = (GameObject)Resources.Load("Prefabs/particle/" + particle_name);

			Material mat;
			string[] mat_names = getMaterialNames( particle_name );
			int mat_names_len = mat_names.Length;
			for( int i=0;i<mat_names_len;i++ )
			{
				if( mat_list.ContainsKey(mat_names[i]) == false )
				{
					mat = loadMaterial( mat_names[i] );
					mat_list.Add( mat_names[i], mat );
				}
			}

			setPrefabMaterial( ref prefab, mat_list, tag_name, layer_name, layer_no );

			// The list keeps input order, and a name given twice adds an entry for each
			// occurrence. An empty array returns an empty list.
			prefab_list.Add( prefab );
		}

		return prefab_list;
	}

}

//=============================================================================
//=============================================================================
/// <summary>
/// PlayerPrefsのキーが重複すると困るので、定数をここに置いて使う。
/// 重複してはいけない。
/// </summary>
public class PlayerPrefsKey
{
    //=========================================================================
    /// <summary>
    /// 環境
    /// AppEnvironment
    /// </summary>
    public const string ENVIRONMENT = "environment";

    /// <summary>
    /// ハッシュキー
    /// </summary>
    public const string HASH_KEY = "local_db";

    /// <summary>
    /// 画像CSV読込済みフラグ
    /// 起動時にGameInitから読込み実施済み場合立てる
    /// </summary>
    public const string LOAD_IMAGE_CSV = "LoadImageCsv";

    /// <summary>
    /// サウンドCSV読込済みフラグ
    /// 起動時にGameInitから読込み実施済み場合立てる
    /// </summary>
    public const string LOAD_SOUND_CSV = "LoadSoundCsv";

    /// <summary>
    /// ユーザID
    /// </summary>
    public const string USER_ID = "USER_ID";

    /// <summary>
    /// 暗号化キー
    /// </summary>
    public const string CRYPT_KEY = "CRYPT_KEY";

    /// <summary>
    /// 暗号化IV
    /// </summary>
    public const string CRYPT_IV = "CRYPT_IV";

    /// <summary>
    /// 年代確認結果
    /// </summary>
    public const string AGE_TYPE = "AGE_TYPE";

    //=========================================================================
    /// <summary>
    /// 最初から遊ぶ1ゲーム終了済みか
    /// </summary>
    public const string FIRST_PLAY_END = "FIRST_PLAY_END";

    /// <summary>
    /// 中断中のバトルがあるかどうか
    /// バトル中断情報サーバ保存時・取得時に使用
    /// </summary>
    public const string BATTLE_SUSPENSION_INFO = "BATTLE_SUSPENSION_INFO";

    /// <summary>
    /// スコア
    /// </summary>
    public const string BATLLE_SCORE = "BATLLE_SCORE";

    /// <summary>
    /// ゴールド
    /// </summary>
    public const string BATLLE_GOLD = "BATLLE_GOLD";
    
    /// <summary>
    /// オブジェクト配列
    /// </summary>
    public const string BATLLE_OBJECT = "BATLLE_OBJECT";

    /// <summary>
    /// ドロップ情報配列
    /// </summary>
    public const string BATLLE_DROP = "BATLLE_DROP";

    /// <summary>
    /// フィーバー情報
    /// </summary>
    public const string BATLLE_FEVER = "BATLLE_FEVER";

    /// <summary>
    /// 転換点配列
    /// </summary>
    public const string BATLLE_TURNING_POINT = "BATLLE_TURNING_POINT";

    /// <summary>
    /// セレクトパネル配列
    /// </summary>
    public const string BATLLE_SELECT_PANEL = "BATLLE_SELECT_PANEL";

    /// <summary>
    /// 車体HP
    /// </summary>
    public const string BATLLE_CAR_HP = "BATLLE_CAR_HP";

    /// <summary>
    /// 解除済みゲームレベルマスタの最大レコードID
    /// </summary>
    public const string UNLOCK_GAME_LV_ID = "UNLOCK_GAME_LV_ID";

    /// <summary>
    /// ゴールド獲得ブースト
    /// </summary>
    public const string GOLD_BOOST = "GOLD_BOOST";

    /// <summary>
    /// 領収書
    /// </summary>
    public const string PURCHASE_RECEIPT = "PURCHASE_RECEIPT";

    /// <summary>
    /// 購入商品管理ID
    /// </summary>
    public const string PURCHASE_PRODUCT_ID = "PURCHASE_PRODUCT_ID";

    /// <summary>
    /// 購入商品ストア連携ID
    /// </summary>
    public const string PURCHASE_STORE_PRODUCT_ID = "PURCHASE_STORE_PRODUCT_ID";

}
