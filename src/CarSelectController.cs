/*
 * Holds the inspector-assigned arrow objects and the car scroll controller, which
 * CarPagingScrollViewController uses to build and place its page arrows.
 */
using UnityEngine;

public class CarSelectController : UI.ViewController
{
	// 矢印を親にしたやつ
	[SerializeField]
	public GameObject arrowParentObj;
	// 左矢印
	[SerializeField]
	public GameObject arrowLeftObj;
	// 右矢印
	[SerializeField]
	public GameObject arrowRightObj;
	// 車ページ
	[SerializeField]
	private CarPagingScrollViewController _carScrollController;


	// ゲットプロパティ
	public CarPagingScrollViewController CarScrollController{
		get{
			return _carScrollController;
		}
	}
}
