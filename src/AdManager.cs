using System;
using UnityEngine.Advertisements;

/// <summary>
/// Rewarded ads for MainControl: Init once, then Show the ad of a zone when the ads service has it
/// ready, or call the not-ready callback.
/// </summary>
public class AdManager {

	/// <summary>
	/// The game's id on the ads service.
	/// </summary>
	public static string GameId = "0000000";

	public enum EZoneID {
		AD_Zone_rewardedVideoZone,
	}

	public class ShowData {
		public ShowOptions _ShowOptions = new ShowOptions ();
		public EZoneID _ZoneId;
		public Action _NotYetReadyCallback;
	}

	public void Init () {
		Advertisement.Initialize (GameId);
	}

	public void Show (ShowData _ShowData) {
		// AD_Zone_rewardedVideoZone shows the placement "rewardedVideoZone".
		string zoneId = _ShowData._ZoneId.ToString ().Replace ("AD_Zone_", string.Empty);
		if (Advertisement.IsReady (zoneId)) {
			Advertisement.Show (zoneId, _ShowData._ShowOptions);
		} else if (_ShowData._NotYetReadyCallback != null) {
			_ShowData._NotYetReadyCallback ();
		}
	}
}
