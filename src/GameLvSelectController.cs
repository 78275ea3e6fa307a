/*
 * Holds the level-select screen's arrow objects, which the paging scroll controller fills with
 * sprites, buttons and motion, and exposes that controller.
 */
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameLvSelectController : ViewController
{
	[SerializeField]
	public GameObject arrowParentObj;

	[SerializeField]
	public GameObject arrowLeftObj;

	[SerializeField]
	public GameObject arrowRightObj;

	[SerializeField]
	private GameLvPagingScrollViewController _gameLvScrollController;

	public GameLvPagingScrollViewController GameLvScrollController
	{
		get
		{
			return this._gameLvScrollController;
		}
	}
}
