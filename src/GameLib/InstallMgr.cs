/*
 * Singleton MonoBehaviour that tracks the post-install step with a small state machine.
 * StartInstall moves it from NONE to INSTALL once and runs ExeInstall, which sets the HTTP server
 * version. GameMgr.StartupGame checks IsInstallStart so that this step runs only on the first
 * boot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameLib;

namespace GameLib
{
	/// <summary>
	/// インストール後の通信やデータのロードを行うクラス
	/// </summary>
	public class InstallMgr : SingletonMonoBehaviour<InstallMgr>
	{
		protected enum STATE
		{
			NONE,			//!< 無効値
			INSTALL,		//!< インストール関数実行中
			INSTALL_CMP		//!< インストール関数通信完了
		}

		protected STATE		_state;			//!< インストール制御ステート

		private const float	TIMEOUT = 60.0f;	//!< 応答なし判定のための可否時間秒

		private const int	RETRY_NUM = 0;	//!< リトライ回数

		/// <summary>
		/// インストール開始
		/// </summary>
		public void StartInstall()
		{
			// Later calls do nothing, so the install coroutine runs at most once per instance.
			if (_state != STATE.NONE) { return; }

			_state = STATE.INSTALL;

			StartCoroutine(ExeInstall());
		}

		private IEnumerator ExeInstall()
		{
			HttpRequest.ServerVersion = "1";

			yield break;
		}

		/// <summary>
		/// インストール処理開始フラグチェック
		/// </summary>
		/// <returns>true:インストール処理開始 false:インストール未実施</returns>
		public bool IsInstallStart()
		{
			if (_state != STATE.NONE) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// インストール処理完了フラグチェック
		/// </summary>
		/// <returns>false:インストール処理未完了 true:インストール処理完了</returns>
		public bool IsEndInstall()
		{
			if (_state == STATE.INSTALL_CMP) {
				return true;
			}
			return false;
		}
	}
}
