/*
 * Sends analytics events through AdvertiseTapjoy. Each event name is a fixed prefix, sometimes
 * followed by a number, and is tracked with a value of 1 under CATEGORY_ZGR. Most methods send on
 * every call. battleStartNum and viewAdsNum send only when the count equals one of their listed
 * milestones, so callers can pass every count and let these methods filter it.
 */
using UnityEngine;
//=============================================================================
//=============================================================================
/// <summary>
/// Tapjoy　イベント送信クラス
/// </summary>
public static class TapjoyTrackEvent
{
	/// <summary>
	/// ストア商品ID（アイテム単位、ゴールド単位どっちも）をログ取得するメソッド
	/// </summary>
	/// <param name="productId">商品ID</param>
	public static void storePurchaseProductId( string productId )
	{
		// A null productId formats as an empty string, giving store_purchase_product_id_ with
		// nothing after it.
		string name = string.Format( "store_purchase_product_id_{0}", productId );
		AdvertiseTapjoy.GetInstance().TrackEvent( AdvertiseTapjoy.CATEGORY_ZGR, name, 1 );
	}

	/// <summary>
	/// ストアで最初に課金を行った場合（はじめてインジェクトを買った）をログ取得するメソッド
	/// </summary>
	public static void storePurchaseFirst()
	{
		string name = "store_purchase_first";
		AdvertiseTapjoy.GetInstance().TrackEvent( AdvertiseTapjoy.CATEGORY_ZGR, name, 1 );
	}

	/// <summary>
	/// ゲームレベルクリア（load等除く。update対象のゲームレベルボタンをクリックしたもの）をログ取得するメソッド
	/// </summary>
	/// <param name="selectGameLv">ゲームレベルID</param>
	public static void gameLvCleared( int selectGameLv )
	{
		// {0:D} writes the integer as plain digits with a leading minus for negatives, so level 12
		// gives game_lv_cleared_12.
		string name = string.Format( "game_lv_cleared_{0:D}", selectGameLv );
		AdvertiseTapjoy.GetInstance().TrackEvent( AdvertiseTapjoy.CATEGORY_ZGR, name, 1 );
	}

	/// <summary>
	/// バトルスタート回数
	/// インスタンスから呼び出し、引数数値が条件と合致した場合にだけ送信する
	/// </summary>
	/// <param name="battleNum">バトルスタート回数</param>
	public static void battleStartNum( int battleNum )
	{
		bool flag = false;
		// Only the listed counts send an event: 8 sends battle_start_num_8, while 9 sends nothing.
		// Counts above 10000 never send.
		switch( battleNum )
		{
			case 1: 
			case 2: 
			case 3: 
			case 4: 
			case 5: 
			case 8: 
			case 10: 
			case 20: 
			case 30: 
			case 50: 
			case 100: 
			case 250: 
			case 500: 
			case 700:
			case 1000: 
			case 2500: 
			case 5000: 
			case 7500: 
			case 10000:
				flag = true;
				break;
		}
		if( flag )
		{
			string name = string.Format( "battle_start_num_{0:D}", battleNum );
			AdvertiseTapjoy.GetInstance().TrackEvent( AdvertiseTapjoy.CATEGORY_ZGR, name, 1 );
		}
	}

	/// <summary>
	/// 動画、報酬を得る広告を見た回数
	/// インスタンスから呼び出し、引数数値が条件と合致した場合にだけ送信する
	/// </summary>
	/// <param name="adsPlayNum">広告視聴回数</param>
	public static void viewAdsNum( int adsPlayNum )
	{
		bool flag = false;
		switch( adsPlayNum )
		{
			// Case order has no effect here; 1 is a milestone even though it is listed after 10.
			case 5: 
			case 8:
			case 10:
			case 1: 
			case 25: 
			case 50: 
			case 100:
			case 200:
			case 500: 
			case 750: 
			case 1000:
				flag = true;
				break;
		}
		if( flag )
		{
			string name = string.Format( "view_ads_num_{0:D}", adsPlayNum );
			AdvertiseTapjoy.GetInstance().TrackEvent( AdvertiseTapjoy.CATEGORY_ZGR, name, 1 );
		}
	}

	/// <summary>
	/// 車体を1度購入を決めた数
	/// 車体を新規に購入した場合（解放した場合）に送信する
	/// </summary>
	/// <param name="buyNum">車体を1度購入を決めた数</param>
	public static void garageBuyNum( int buyNum )
	{
		// This sends for whatever count is passed, with no milestone filter, as do the remaining
		// methods below.
		string name = string.Format( "garage_buy_num_{0:D}", buyNum );
		AdvertiseTapjoy.GetInstance().TrackEvent( AdvertiseTapjoy.CATEGORY_ZGR, name, 1 );
	}

	/// <summary>
	/// 車体を最大レベルにした数
	/// 車体が最大レベルに達した場合のみ送信する
	/// </summary>
	/// <param name="levelMaxCarNum">車体を最大レベルにした数</param>
	public static void garageUpgradeMaxNum( int levelMaxCarNum )
	{
		string name = string.Format( "garage_upgrade_max_num_{0:D}", levelMaxCarNum );
		AdvertiseTapjoy.GetInstance().TrackEvent( AdvertiseTapjoy.CATEGORY_ZGR, name, 1 );
	}

	/// <summary>
	/// ゲームレベルを購入した場合か、広告を見てゲームレベルを開放したか
	/// </summary>
	/// <param name="gameLvId">ゲームレベル</param>
	public static void gameLvBuy( int gameLvId )
	{
		string name = string.Format( "game_lv_buy_{0:D}", gameLvId );
		AdvertiseTapjoy.GetInstance().TrackEvent( AdvertiseTapjoy.CATEGORY_ZGR, name, 1 );
	}

	/// <summary>
	/// プレーヤー名を変更したときのみ送信
	/// </summary>
	public static void userRename()
	{
		string name = "user_rename";
		AdvertiseTapjoy.GetInstance().TrackEvent( AdvertiseTapjoy.CATEGORY_ZGR, name, 1 );
	}
}
