/*
 * Draws one game level cell: the game image, an unknown overlay while the level is locked, a
 * cleared window naming the selected car, the animated selected unit with that car's barrel, best
 * score and gold, and the unlock conditions. drawGameLvCell is the entry point and calls
 * drawSelectUnit, drawBest and drawGameLvButton in turn, and each of these can also be called
 * alone to redraw its part. A coroutine started in OnEnable advances the selected unit's animation
 * every frame once drawSelectUnit has created it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameLvCell : MonoBehaviour
{
	// ウインドウ親
	[SerializeField]
	private GameObject _objWindowParent;
	// ウインドウ中身
	[SerializeField]
	private GameObject _objContentParent;
	// 走破ウィンドウ
	[SerializeField]
	private GameObject _objCleared;
	// 選択車両
	[SerializeField]
	private GameObject _objSelectUnit;
	// ベスト
	[SerializeField]
	private GameObject _objBest;
	// ゲームイメージ
	[SerializeField]
	private Image _imageGame;
	// アンノーンイメージ
	[SerializeField]
	private Image _imageUnknown;
	// スコア背景イメージ
	[SerializeField]
	private Image _imageScoreBack;
	// スコア
	[SerializeField]
	private Text _labelScore;
	// スコア値
	[SerializeField]
	private Text _labelScoreValue;
	// スコアアンダーラインイメージ
	[SerializeField]
	private Image _imageScoreUnderLine;
	// ゴールド背景イメージ
	[SerializeField]
	private Image _imageGoldBack;
	// ゴールド
	[SerializeField]
	private Text _labelGold;
	// ゴールド値
	[SerializeField]
	private Text _labelGoldValue;
	// ゴールドユニット
	[SerializeField]
	private Text _labelGoldUnit;
	// 車名
	[SerializeField]
	private Text _labelCarName;
	// 走破
	[SerializeField]
	private Text _labelCleared;
	// ゲームボタン
	[SerializeField]
	private Button _gameLvButton;
	// ゲームLV解放テキスト
	[SerializeField]
	private Text _gameLvUnlockText;

	// ゲームレベルのスクロールコントローラー
	private GameLvPagingScrollViewController _gameLvPagingScrollController;
	// ゲームレベルセル作成フラグ
	private bool _createFlg;
	// 選択ユニット用の画像アニメーションクラス
	private UIImageAnimation _imageAnim;
	// ベストスコア作成フラグ
	private bool _createBestFlg = false;


	// ゲームレベルボタンを返す
	public Button GameLvButton {
		get {
			return _gameLvButton;
		}
	}

	// MonoBehaviourにあるので、ポーズしたときにアニメーションさせたいなら、ここでやる
	void OnEnable(){
		// OnEnable runs again each time the cell is re-activated, so the animation coroutine
		// starts again each time as well.
		StartCoroutine(updateSelectUnitAnimation());
	}

	// 非アクティブ時にアニメーション停止
	void OnDisable(){
		StopCoroutine(updateSelectUnitAnimation());
	}

	// ゲームレベルセル描画
	public void drawGameLvCell(GameLvData.TableInfo gameLvData, MainManage mainMgr, GameObject parentObj){
		// 選択中の車IDとレベルを取得
		int selectCarId = mainMgr.UserData.getSelectCarID();
		// Only this method asks for the state with the selected car id; drawSelectUnit, drawBest
		// and drawGameLvButton pass -1.
		int selectCarLv = mainMgr.UserData.getSelectCarLv();
		// ゲームレベルの状態を取得
		GameLvData.STATE gameLvState = mainMgr.UserData.getGameLvState(gameLvData.game_lv_id, selectCarId);
		
		// スクロールビューのコントローラー格納
		_gameLvPagingScrollController = mainMgr.GameLvSelectController.GameLvScrollController;
		
		// ゲームイメージ設定
		UIImageFactory.setImageUI(_imageGame.gameObject, mainMgr.LoadSpriteList[string.Format("main_ui_game_lv_{0:D2}", gameLvData.game_lv_id)] as Sprite, true);
		
		// アンノーン
		if(gameLvState == GameLvData.STATE.UNPURCHASED){
			// オブジェクトアクティブ
			_imageUnknown.gameObject.SetActive(true);
			// アンノーンイメージ
			UIImageFactory.setImageUI(_imageUnknown.gameObject, mainMgr.LoadSpriteList["main_ui_game_lv_00"] as Sprite, true);
		}else{
			// オブジェクト非アクティブ
			_imageUnknown.gameObject.SetActive(false);
		}

		// 走破ウィンドウ非アクティブ
		_objCleared.SetActive(false);

		// クリア済み
		if(gameLvState == GameLvData.STATE.CLEARED){
			// オブジェクトアクティブ
			_objCleared.SetActive(true);
			// 選択された車データ
			GarageData.CarInfo carData = mainMgr.GarageData.getCarData(selectCarId, selectCarLv);
			// 走破済み車名
			UITextFactory.setTextUI(_labelCarName.gameObject, carData.carData.name);
			// 走破ウィンドウ
			UITextFactory.setTextUI(_labelCleared.gameObject, mainMgr.TextData.getTextData("MAIN_LABEL_CLEARED"));
		}

		// 選択ユニース描画
		drawSelectUnit(gameLvData, mainMgr);
		// ベストスコア描画
		drawBest(gameLvData, mainMgr, true);
		// ゲームレベルボタン描画
		drawGameLvButton(gameLvData, mainMgr);
		
		// Marks the cell as drawn; updateSelectUnitAnimation checks this flag only once, when it
		// starts.
		_createFlg = true;
	}
	
	// 選択ユニース描画
	public void drawSelectUnit(GameLvData.TableInfo gameLvData, MainManage mainMgr){
		// ゲームレベルの状態を取得
		GameLvData.STATE gameLvState = mainMgr.UserData.getGameLvState(gameLvData.game_lv_id, -1);
		
		// 未クリアのロックじゃないのなら
		if(gameLvState != GameLvData.STATE.UNPURCHASED){
			_objSelectUnit.SetActive(true);
			// Each call makes a new UIImageAnimation, which replaces the one the coroutine
			// advances.
			_imageAnim = new UIImageAnimation(_objSelectUnit);
			_imageAnim.setImage(mainMgr.selectUnit, true, false, 0, 1);
			_imageAnim.startAnim();
			// バレル
			GameObject goBarrel = Common.getChildGameObject(_objSelectUnit, "ObjSelectBarrel");
			// 選択中の車ID
			int selectCarId = mainMgr.UserData.getSelectCarID();
			// 砲台イメージ
			UIImageFactory.setImageUI(goBarrel, mainMgr.LoadSpriteList[string.Format("barrel_{0:D7}", selectCarId)] as Sprite, true);
		}else{
			// ロックならオブジェクト非アクティブ
			_objSelectUnit.SetActive(false);
		}
	}
	
	// ベストスコア描画
	public void drawBest(GameLvData.TableInfo gameLvData, MainManage mainMgr, bool forceDrawFlg = false){
		// ゲームレベルの状態を取得
		GameLvData.STATE gameLvState = mainMgr.UserData.getGameLvState(gameLvData.game_lv_id, -1);

		// ベスト表示のオブジェクトをアクティブ
		_objBest.SetActive(true);

		// 未クリアのロックであるなら
		if(gameLvState == GameLvData.STATE.UNPURCHASED){
			// ベスト表示のオブジェクトを非アクティブ
			_objBest.SetActive(false);
		}else{
			// 作成済みで強制描画しない場合は
			if(_createBestFlg && !forceDrawFlg){
				// After the first full draw, calls without forceDrawFlg leave the labels
				// unchanged; drawGameLvCell always forces a redraw.
				return;
			}

			// 選択中の車IDを取得
			int carId = mainMgr.UserData.getSelectCarID();

			// スコアレベル名
			UITextFactory.setTextUI(_labelScore.gameObject, mainMgr.TextData.getTextData("MAIN_LABEL_SCORE"));
			// 最大スコア値
			UITextFactory.setTextUI(_labelScoreValue.gameObject, Common.getValueCommaStr(mainMgr.UserData.getBestScore(gameLvData.game_lv_id, carId)));
			// 下線テクスチャをスライスして、スケールを調整
			System.Collections.Generic.List<Sprite> scoreSliceList = Common.sliceTexture2D(mainMgr.LoadTextureList["main_ui_window_ui_tensen00"] as Texture2D, 360, 8, new Vector2(0.5f, 0.5f));
			// Only the first sprite of the sliced texture is used, scaled to 0.89 of its width.
			UIImageFactory.setImageUI(_imageScoreUnderLine.gameObject, scoreSliceList[0], Color.white, new Vector3(0.89f, 1.0f, 1.0f), true);
			// ゴールドレベル名
			UITextFactory.setTextUI(_labelGold.gameObject, mainMgr.TextData.getTextData("MAIN_LABEL_GOLD"));
			// 最大ゴールド値
			UITextFactory.setTextUI(_labelGoldValue.gameObject, Common.getValueCommaStr(mainMgr.UserData.getBestGold(gameLvData.game_lv_id, carId)));
			// ゴールド単位名
			UITextFactory.setTextUI(_labelGoldUnit.gameObject, mainMgr.TextData.getTextData("MAIN_LABEL_GOLD_UNIT"));

			_createBestFlg = true;
		}
	}
	
	// ゲームレベルボタン描画
	public void drawGameLvButton(GameLvData.TableInfo gameLvData, MainManage mainMgr){
		// ゲームレベルの状態を取得
		GameLvData.STATE gameLvState = mainMgr.UserData.getGameLvState(gameLvData.game_lv_id, -1);
		
		// Every path leaves the button hidden and non-interactable; the states differ only in
		// whether the unlock text is hidden or filled in, and its active state is otherwise left
		// as it was.
		_gameLvButton.gameObject.SetActive(true);
		// 無効化
		_gameLvButton.interactable = false;
		
		if(gameLvState == GameLvData.STATE.CLEARED || gameLvState == GameLvData.STATE.PURCHASED){
			// ゲームレベルボタン非アクティブ
			_gameLvButton.gameObject.SetActive(false);
			// ゲームレベルボタン解除テキスト非アクティブ
			_gameLvUnlockText.gameObject.SetActive(false);
		}
		// ロックなら解除条件テキストを設定
		else{
			// The unlock text names the previous level: game_lv_id 3 gives 2, while ids 1 and 2
			// both give 1.
			byte gameLv = (byte)(gameLvData.game_lv_id - 1);
			if(gameLv < 1){
				gameLv = 1;
			}
			// lv-1のゲーム名
			string gameName = Singleton<GameLvData>.GetInstance().getName(gameLv);
			// The cost string, with "G" appended, replaces #BEST_GOLD# in the template, and the
			// level name replaces #GAME_LV#.
			string bestGold = Common.getValueCommaStr(gameLvData.cost) + "G";
			string unlockText = mainMgr.TextData.getTextData("MAIN_LABEL_UNLOCK_CONDITIONS_TEXT");
			unlockText = unlockText.Replace("#GAME_LV#", gameName);
			unlockText = unlockText.Replace("#BEST_GOLD#", bestGold);
			_gameLvUnlockText.text = unlockText;
			
			// ゲームレベルボタン非アクティブ
			_gameLvButton.gameObject.SetActive(false);
		}
	}

	// 選択ユニットのアニメーションコルーチン
	public IEnumerator updateSelectUnitAnimation(){
		// If the cell isn't ready, this waits one frame only, not until it is ready; the loop
		// below handles this by skipping frames while _imageAnim is null.
		if(!gameObject.activeSelf || _imageAnim == null || !_createFlg){
			// 1フレーム待つ
			yield return null;
		}

		// Runs until the GameObject is deactivated or destroyed, which ends its coroutines.
		while(true){
			// 選択ユニット用の画像アニメーションクラスがnullでなければ
			if(_imageAnim != null){
				_imageAnim.animUpdate();
			}

			yield return null;
		}
	}
}
