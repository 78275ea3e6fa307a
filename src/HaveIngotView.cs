/*
 * Builds the held-gold view's contents when HaveIngotManage calls Startup after loading finishes:
 * two sliced windows behind the free and paid sections, then five labels set in the default font.
 * Texts come from the manager's TextData by key. The two balances are the user's FreeIngot and
 * Ingot values, passed through getValueCommaStr with the gold unit appended. Startup depends on
 * WindowBack, TextData and UserData having been set on the manager beforehand.
 */
using UnityEngine;
using UI;
using UnityEngine.UI;

/**
* @class HaveIngotView
*/
public class HaveIngotView : UI.ViewController {
	[SerializeField]
	private HaveIngotManage _haveIngotMgr;
	[SerializeField]
	private HaveIngotNavigationViewController _navigationView;

	[SerializeField] GameObject _ObjWindowFree;
	[SerializeField] GameObject _ObjWindowPay;

	[SerializeField] UnityEngine.UI.Text _labelFree;
	[SerializeField] UnityEngine.UI.Text _labelPay;
	[SerializeField] UnityEngine.UI.Text _labelIngotFree;
	[SerializeField] UnityEngine.UI.Text _labelIngotPay;
	[SerializeField] UnityEngine.UI.Text _labelUseDescription;

	/*! 起動初期化 */
	public void Startup()
	{
		// Both windows get identical arguments (340 by 60, an empty label, the same colours and
		// centred vectors) and differ only in their parent, _ObjWindowFree here and _ObjWindowPay
		// below.
		UISliceWindowFactory.create(
			_haveIngotMgr.WindowBack,
			"UI",
			(int)Layer.UI,
			new Vector2(340, 60f),
			System.String.Empty,
			14,
			TextAnchor.LowerCenter,
			Color.black,
			new Color(0, 0, 0, 0.5f),
			Vector3.zero,
			new Vector2(0.5f, 0.5f),
			new Vector2(0.5f, 0.5f),
			new Vector2(0.5f, 0.5f),
			Vector3.one, 
			_ObjWindowFree.transform
		);

		UISliceWindowFactory.create(
			_haveIngotMgr.WindowBack,
			"UI",
			(int)Layer.UI,
			new Vector2(340, 60f),
			System.String.Empty,
			14,
			TextAnchor.LowerCenter,
			Color.black,
			new Color(0, 0, 0, 0.5f),
			Vector3.zero,
			new Vector2(0.5f, 0.5f),
			new Vector2(0.5f, 0.5f),
			new Vector2(0.5f, 0.5f),
			Vector3.one, 
			_ObjWindowPay.transform
		);

		_labelFree.font = Common.DEFAULT_FONT;
		UITextFactory.setTextUI( _labelFree.gameObject, _haveIngotMgr.TextData.getTextData( "HAVE_INGOT_LABEL_FREE" ) );

		_labelPay.font = Common.DEFAULT_FONT;
		UITextFactory.setTextUI( _labelPay.gameObject, _haveIngotMgr.TextData.getTextData( "HAVE_INGOT_LABEL_PAY" ) );

		_labelIngotFree.font = Common.DEFAULT_FONT;
		// Balances are read once in Startup, so these labels keep the values from when the view
		// was built.
		UITextFactory.setTextUI( _labelIngotFree.gameObject, Common.getValueCommaStr( _haveIngotMgr.UserData.FreeIngot ) + _haveIngotMgr.TextData.getTextData( "MAIN_LABEL_GOLD_UNIT" ) );

		_labelIngotPay.font = Common.DEFAULT_FONT;
		UITextFactory.setTextUI( _labelIngotPay.gameObject, Common.getValueCommaStr( _haveIngotMgr.UserData.Ingot ) + _haveIngotMgr.TextData.getTextData( "MAIN_LABEL_GOLD_UNIT" ) );

		_labelUseDescription.font = Common.DEFAULT_FONT;
		UITextFactory.setTextUI( _labelUseDescription.gameObject, _haveIngotMgr.TextData.getTextData( "HAVE_INGOT_LABEL_USE_DESCRIPTION" ) );
	}
}
