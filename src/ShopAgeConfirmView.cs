/*
 * Builds an age-selection dialog on the shop screen and hands control to the shop item list once
 * the player picks an age band. Startup must run first: it draws the window backgrounds and
 * underlines, fills the labels from _shopMgr.TextData, finds the per-row objects by child name and
 * attaches the button handlers. Each age button stores its value in _shopMgr.UserData.AgeType and
 * starts a coroutine that waits for _shopMgr.getShopList, calls _shopMgr.startShopItemView and
 * then hides this view. The close button instead hides the view and asks the manager to return to
 * the main scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Depends on the serialized _shopMgr for textures, window sprites, text and user data, so that
/// reference has to be set before Startup runs.
/// </summary>
public class ShopAgeConfirmView : UI.ViewController
{
	[SerializeField]
	private ShopManage _shopMgr;
	
	[SerializeField]
	private GameObject _ObjWindowBack;
	
	[SerializeField]
	private GameObject[] _ObjWindowAgeType;
	
	[SerializeField]
	private Image _ImageAgeConfirmUnderLine;
	
	[SerializeField]
	private Image _ImageAgeTypeButtonUnderLine;
	
	[SerializeField]
	private Text _labelAgeConfirm;
	
	[SerializeField]
	private Text _labelAgeConfirmMessage;
	
	[SerializeField]
	private Text[] _labelAgeType;
	
	[SerializeField]
	private Button[] _buttonAgeType;
	
	[SerializeField]
	private Button _buttonClose;
	
	public void Startup()
	{
		// ウインドウを作成.
		UISliceWindowFactory.create(
			_shopMgr.WindowBack,
			"UI", (int)Layer.UI,
			new Vector2(400, 620),
			string.Empty, 14, TextAnchor.LowerCenter, Color.black, Color.white,
			Vector3.zero,
			new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f),
			Vector3.one, _ObjWindowBack.transform
		);
			
		// Each label gets Common.DEFAULT_FONT before its text is set from a TextData key.
		_labelAgeConfirm.font = Common.DEFAULT_FONT;
        UITextFactory.setTextUI(
			_labelAgeConfirm.gameObject,
			_shopMgr.TextData.getTextData("SHOP_LABEL_AGE_CONFIRM")
		);
		
		_labelAgeConfirmMessage.font = Common.DEFAULT_FONT;
        UITextFactory.setTextUI(
			_labelAgeConfirmMessage.gameObject,
			_shopMgr.TextData.getTextData("SHOP_LABEL_AGE_CONFIRM_MESSAGE")
		);
		
		// Both underlines use the same texture, a 0.9 alpha tint and a 360 by 8 rect, stretched
		// 1.1 times horizontally.
		UIImageFactory.setImageUI(
			_ImageAgeConfirmUnderLine.gameObject,
			_shopMgr.LoadTextureList["shop_ui_window_ui_tensen00"] as Texture2D,
			new Color(1f, 1f, 1f, 0.9f),
			new Rect(0f, 0f, 360f, 8f),
			new Vector2(0.5f, 0.5f),
			Vector3.zero,
			new Vector3(1.1f, 1.0f, 1.0f)
		);
		
		// Exactly three age rows; _ObjWindowAgeType, _labelAgeType and _buttonAgeType must each
		// hold at least three entries or indexing throws.
		// The rows and the button handlers are placed in the scene: looked up by name and wired here.
		_ObjWindowAgeType = new GameObject[GameLib.Def.AGE_TYPE_NUM]; _labelAgeType = new Text[GameLib.Def.AGE_TYPE_NUM]; _buttonAgeType = new Button[GameLib.Def.AGE_TYPE_NUM];
		_buttonClose.onClick.AddListener(onPressCloseButton);
		for (int no = 0;no < GameLib.Def.AGE_TYPE_NUM;++no)
		{
			// Child names and text keys are one-based: row 0 looks up WindowAgeType1,
			// LabelAgeType1 and ButtonAgeType1 and reads SHOP_LABEL_AGE_TYPE_1 and
			// SHOP_BUTTON_AGE_TYPE_1.
			_ObjWindowAgeType[no] = Common.getChildGameObject(gameObject, "WindowAgeType" + (no + 1));
			_labelAgeType[no] = Common.getChildComponent<Text>(gameObject, "LabelAgeType" + (no + 1));
			_buttonAgeType[no] = Common.getChildComponent<Button>(gameObject, "ButtonAgeType" + (no + 1));
			// ウインドウを作成.
			UISliceWindowFactory.create(
				_shopMgr.WindowAgeBack,
				"UI", (int)Layer.UI,
				new Vector2(390, 80),
				string.Empty, 14, TextAnchor.LowerCenter, Color.black, new Color(0f, 0f, 0f, 0.5f),
				Vector3.zero,
				new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f),
				Vector3.one, _ObjWindowAgeType[no].transform
			);
				
			_labelAgeType[no].font = Common.DEFAULT_FONT;
			UITextFactory.setTextUI(
				_labelAgeType[no].gameObject,
				_shopMgr.TextData.getTextData(string.Format("SHOP_LABEL_AGE_TYPE_{0:D}", no + 1))
			);
			// The caption lives on a child object named Text under each row button, not on the
			// button object itself.
			Text textButmAgeType = Common.getChildComponent<Text>(_buttonAgeType[no].gameObject, "Text");
			textButmAgeType.font = Common.DEFAULT_FONT;
			UITextFactory.setTextUI(
				textButmAgeType.gameObject,
				_shopMgr.TextData.getTextData(string.Format("SHOP_BUTTON_AGE_TYPE_{0:D}", no + 1))
			);
		}
		
		UIImageFactory.setImageUI(
			_ImageAgeTypeButtonUnderLine.gameObject,
			_shopMgr.LoadTextureList["shop_ui_window_ui_tensen00"] as Texture2D,
			new Color(1f, 1f, 1f, 0.9f),
			new Rect(0f, 0f, 360f, 8f),
			new Vector2(0.5f, 0.5f),
			Vector3.zero,
			new Vector3(1.1f, 1.0f, 1.0f)
		);
		
		// Handlers are bound by fixed index, so rows 0 to 2 map in order to AGE_TYPE_16,
		// AGE_TYPE_16_20 and AGE_TYPE_20, and AGE_TYPE_NUM has to be at least three.
		_buttonAgeType[0].onClick.AddListener(onPressAgeType1Button);
		_buttonAgeType[1].onClick.AddListener(onPressAgeType2Button);
		_buttonAgeType[2].onClick.AddListener(onPressAgeType3Button);

		Text textButtonClose = Common.getChildComponent<Text>(_buttonClose.gameObject, "Text");
		textButtonClose.font = Common.DEFAULT_FONT;
		UITextFactory.setTextUI(
			textButtonClose.gameObject,
			_shopMgr.TextData.getTextData("SHOP_BUTTON_AGE_CONFIRM_CLOSE")
		);
	}
	/// <summary>
	/// Runs as a coroutine on this view: it resumes only after the getShopList enumerator finishes,
	/// then opens the item list. Hiding this GameObject is the last step because deactivating it
	/// stops coroutines running on this component.
	/// </summary>
	public IEnumerator startShopItemView()
	{
		yield return _shopMgr.getShopList();
		
		_shopMgr.startShopItemView();
		
		this.gameObject.SetActive(false);
	}
	public void onPressAgeType1Button()
	{
		SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(AudioSeType.UI, AudioSeType.BUTTON_NO);
		
		// AgeType is written before the coroutine starts, so it is already set when getShopList
		// runs; the other two handlers differ only in the value stored.
		_shopMgr.UserData.AgeType = GameLib.Def.AGE_TYPE_16;
		StartCoroutine(startShopItemView());
	}
	public void onPressAgeType2Button()
	{
		SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(AudioSeType.UI, AudioSeType.BUTTON_NO);
		
		_shopMgr.UserData.AgeType = GameLib.Def.AGE_TYPE_16_20;
		StartCoroutine(startShopItemView());
	}
	public void onPressAgeType3Button()
	{
		SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(AudioSeType.UI, AudioSeType.BUTTON_NO);
		
		_shopMgr.UserData.AgeType = GameLib.Def.AGE_TYPE_20;
		StartCoroutine(startShopItemView());
	}
	public void onPressCloseButton()
	{
		SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(AudioSeType.UI, AudioSeType.BUTTON_NO);
		// The view is hidden before the scene transition, and no shop list request is made on this
		// path.
		this.gameObject.SetActive(false);
        _shopMgr.transitionMainScene();
	}
}
