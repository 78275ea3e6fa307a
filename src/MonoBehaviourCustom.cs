using UnityEngine;
using GameLib;

/// <summary>
/// Base of the game's MonoBehaviours; scene managers call startSetting first in Start.
/// </summary>
public class MonoBehaviourCustom : MonoBehaviour
{
	/// <summary>
	/// 共通設定: the fixed frame rate every scene runs at.
	/// </summary>
	protected void startSetting()
	{
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = Def.FRAME_RATE;
	}
}
