namespace GameLib
{
// 定数定義
	public class Def  {
		/** ゲームの基本フレームレート */
		public const int FRAME_RATE = 30;

		/** 環境：サーバ */
		public const int ENVIRONMENT_SERVER_UNKNOWN = -1;
		/// <summary>
		/// Environments are compared by value. ENVIRONMENT_SERVER_UNKNOWN (-1) lies outside the 0–4
		/// range.
		/// </summary>
		public const int ENVIRONMENT_SERVER_LOCAL = 0;
		public const int ENVIRONMENT_SERVER_DEVELOPMENT_DH = 1; // release or awsdev
		public const int ENVIRONMENT_SERVER_DEVELOPMENT = 2; // debug or awsdev
		public const int ENVIRONMENT_SERVER_STAGING = 3; // debug or awsdev
		public const int ENVIRONMENT_SERVER_PRODUCTION = 4; // release or aws
		
		/** ユーザ名デフォルト値 */
		public const string DEFAULT_USER_NAME = "no name";
		
		/** ゲームレベル初期値 */
		public const int DEFAULT_GAME_LV_ID = 1;
		
		/** ゲームウェーブ初期値 */
		public const int DEFAULT_GAME_WAVE = 1;
		
		/** 車種初期値 */
		public const int DEFAULT_CAR_ID = 1;
		
		/** 車種レベル初期値 */
		public const int DEFAULT_CAR_LV = 1;
		
		/** ランキング画面表示初期値 */
		public const int DEFAULT_RANKING_VIEW_TYPE = 0;
		
		/** ゴールド最大値 */
		public const long MAX_GOLD = 99999999999;
		
		/** インゴット最大値 */
		public const long MAX_INGOT = 999;
		
		/** 演出表示用 メーターデフォルト値 - HP　x2.39したので数値大きくなっています */
		public const int MAX_CAR_PARAM_HP_GAUGE = 5810;
		
		/** 演出表示用 メーターデフォルト値 - 速さ　x2.75したので数値大きくなっています */
		public const int MAX_CAR_PARAM_SPEED_GAUGE = 2310;
		
		/** 演出表示用 メーターデフォルト値 - 積載(輸送/弾)容量 */
		public const int MAX_CAR_PARAM_CAPACITY_GAUGE = 65;
		
		/** 演出表示用 メーターデフォルト値 - 武器攻撃力　x6.33したので数値大きくなっています */
		public const int MAX_WEAPON_PARAM_ATTACK_GAUGE = 20000;
		
		/** 演出表示用 メーターデフォルト値 - 武器射程 x5したので数値大きくなっています */
		public const int MAX_WEAPON_PARAM_DISTANCE_GAUGE = 1500;
		
		/** 演出表示用 メーターデフォルト値 - メーターの目盛り数( HP,速さ,神通金額,攻撃力,射程のコストの合計 ) */
		public const int MAX_WEAPON_PARAM_GAUGE_LENGTH = 80;
		
		/** ランキング取得 */
		public const int MAX_RANKING_LIST_NUM = 100;
		
		/** 宝箱の上限数 */
		public const int MAX_TREASURE_CHEST_NUM = 100;
		
		/** 宝箱の上限数（広告） */
		public const int MAX_TREASURE_CHEST_ADS_NUM = 250;
		
		/** 車種(車:0, 人:1, 象:2) */
		public const int CAR_TYPE_CAR = 0;
		/// <summary>
		/// Car types run from 0 with no gaps, so they can index an array of three entries.
		/// </summary>
		public const int CAR_TYPE_HUMAN = 1;
		public const int CAR_TYPE_ELEPHANT = 2;

		/** 武器(primary:0, sub:1) */
		public const int WEAPON_MAIN_INDEX = 0;
		/// <summary>
		/// Slot index into a two-slot weapon list: main is 0, sub is 1.
		/// </summary>
		public const int WEAPON_SUB_INDEX = 1;

		/** 武器タイプ(ライフル:1, ガトリング:2, ロケットランチャー:3, 火炎放射器:4, グレネード:5, ミサイルランチャー:6, レイガン(シールド):7, 剣(ドリル):8) */
		public const int WEAPON_TYPE_RIFLE = 1;
		/// <summary>
		/// Weapon types start at 1, so an array indexed directly by type needs 9 entries. Otherwise
		/// subtract 1.
		/// </summary>
		public const int WEAPON_TYPE_GATLING = 2;
		public const int WEAPON_TYPE_ROCKET = 3;
		public const int WEAPON_TYPE_FLAME = 4;
		public const int WEAPON_TYPE_GRENADE = 5;
		public const int WEAPON_TYPE_MISSILE = 6;
		public const int WEAPON_TYPE_RAY = 7;
		public const int WEAPON_TYPE_AX = 8;

		/** 録画タイプ（録画でない:0、音声なし動画:1、音声付き動画:2） */
		public const int RECODING_TYPE_NONE = 0;
		/// <summary>
		/// 0 means not recording. Test for NONE rather than for movie types.
		/// </summary>
		public const int RECODING_TYPE_MOVIE = 1;
		public const int RECODING_TYPE_MOVIE_VOICE = 2;
		
		/** ランキング一覧取得数(一度に取得する数) */
		public const int RANKING_LIST_GET_NUM_ONCE = 20;
		
		/** ランキング表示タイプ(世界中を見る:0, 周辺を見る:1) */
		public const int RANKING_VIEW_TYPE_WORLD = 0;
		/// <summary>
		/// Matches DEFAULT_RANKING_VIEW_TYPE, so the world view is shown first.
		/// </summary>
		public const int RANKING_VIEW_TYPE_LOCAL = 1;
		
		/** レビュー発生となるプレイ回数 */
		public const int REVIEW_OCCURRENCE_PLAY_NUM = 10;
		
		/** ゲームレベル(easy:1...) */
		public const int GAME_LV_EASY = 1;
		
		/** プレイヤー 名前入力文字数(最大) */
		public const int INPUT_USER_NAME_STRING_MAX = 24;
		
		/** プレイヤー 名前入力バイト数(最大) */
		public const int INPUT_USER_NAME_BYTE_MAX = 36;

		// Google Play ライセンス公開鍵を設定
		public const string GOOGLE_PUBLIC_KEY = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";
		

		
		/// <summary>
		/// Ingot use IDs start at 1. 0 is not assigned.
		/// </summary>
		public const int INGOT_USE_ID_GOLD1      = 1;    // ゴールド(50000)
		public const int INGOT_USE_ID_GOLD2      = 2;    // ゴールド(500000)
		public const int INGOT_USE_ID_BOOST      = 3;    // ブースト

		// 宝箱（報酬部分）に広告表示が付加されるアナウンス
		public const int BATTLE_END_ADS_TYPE_NONE = 0;
		/// <summary>
		/// NONE (0) means no ad is attached to the chest reward. The other values pick the ad type.
		/// </summary>
		public const int BATTLE_END_ADS_TYPE_UNITY_VIDEO = 1;
		public const int BATTLE_END_ADS_TYPE_EBALL_RECTANGLE = 2;
		public const int BATTLE_END_ADS_TYPE_TAPJOY_VIDEO = 3;
		
		// 各年代ごと
		public const int AGE_TYPE_NUM = 3;
		/// <summary>
		/// AGE_TYPE_NUM counts only the three real groups, 1 to 3. UNKNOWN (0) is extra, so an
		/// array indexed by age type needs 3 + 1 = 4 slots.
		/// </summary>
		public const int AGE_TYPE_UNKNOWN = 0;
		public const int AGE_TYPE_16 = 1;
		public const int AGE_TYPE_16_20 = 2;
		public const int AGE_TYPE_20 = 3;
		
	}
}
