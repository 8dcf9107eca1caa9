using Assets.Resources.Scripts.Utils;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;
using LogType = Assets.Resources.Scripts.Utils.LogType;

namespace Resources.Scripts.GameObjects.InterfaceShortScripts {
	public class UnityAds : MonoBehaviour {
		private UnityAction _finished;
		private UnityAction _skipped;
		private UnityAction _failed;
		private const string GAME_ADS_ID = "UNITY_ADS_GAME_ID";
		
		private void Start() {
			#if UNITY_ANDROID
				Advertisement.Initialize(GAME_ADS_ID, testMode: false);
			#else
				Advertisement.Initialize(GAME_ADS_ID);
			#endif
		}

		public void ShowAd(UnityAction finished, UnityAction skipped, UnityAction failed, string zoneId) {
			_finished = finished;
			_skipped = skipped;
			_failed = failed;
			if (Advertisement.IsReady(zoneId)) {
				ShowOptions options = new ShowOptions {resultCallback = handleShowResult};
				Advertisement.Show(zoneId, options);
			} else {
				failed();
				SimpleLogger.Log(LogType.TRACE_DEBUG, "Ad is not ready");
			}
		}

		private void handleShowResult(ShowResult result) {
			switch (result) {
				case ShowResult.Finished: {
					SimpleLogger.Log(LogType.TRACE_DEBUG, "The ad was successfully shown.");
					_finished();
					break;
				}
				case ShowResult.Skipped: {
					SimpleLogger.Log(LogType.TRACE_DEBUG, "The ad was skipped before reaching the end.");
					_skipped();
					break;
				}
				case ShowResult.Failed: {
					SimpleLogger.Log(LogType.TRACE_DEBUG, "The ad failed to be shown.");
					_failed();
					break;
				}
			}
			_finished = null;
			_skipped = null;
			_failed = null;
		}
	}
}
