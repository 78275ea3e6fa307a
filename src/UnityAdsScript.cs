using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;

public class UnityAdsScript : MonoBehaviour {
	private const string ZONE = null;

	private UnityAction skipAction;
	private UnityAction finishAction;

	// Use this for initialization
	void Start () {
	}

	/// <summary>
	/// Returns true only when the SDK is initialised and an ad is ready. Initialise runs
	/// asynchronously, so the call that starts it may still report false.
	/// </summary>
	public bool isReadyShow () {
		// 未初期化判定
		bool result = true;

		if(!Advertisement.isInitialized) {
			if(Advertisement.isSupported) {
				// The second argument false turns test mode off.
				Advertisement.Initialize(Advertisement.gameId, false);
			}
			else {
				result = false;
			}
		}

		if(!Advertisement.isInitialized) {
			result = false;
		}

		// 広告配信可能判定
		// 表示対象の初期化に成功している＆表示対象が取れていない限り表示しない
		if(!Advertisement.IsReady()) {
			result = false;
		}
		return result;
	}

	// show
    public void show(UnityAction skipAction, UnityAction finishAction) {
		// With no ad ready the ad counts as skipped: the chests go on without the bonus.
		if (!Advertisement.IsReady()) { skipAction(); return; }

		// Callbacks are stored per call. A second show before the result arrives replaces the
		// pending ones.
		this.skipAction = skipAction;
		this.finishAction = finishAction;

        ShowOptions options = new ShowOptions {resultCallback = HandleShowResult};
        Advertisement.Show(null, options);
    }

    #region Subclass

    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                // finishAction and skipAction must not be null when that result arrives. Failed
                // goes on as Skipped.
                finishAction();
				break;
        	case ShowResult.Skipped:
				skipAction();
				break;
			case ShowResult.Failed:
				UnityEngine.Debug.LogError("The ad failed to be shown.");
				skipAction();
				break;
        }
    }

    #endregion

}
