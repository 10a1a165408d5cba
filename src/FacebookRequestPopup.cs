using System.Collections.Generic;
using UnityEngine;

namespace FacebookAccess
{
	/// <summary>
	/// Lists the friends' Facebook replies (gifts to redeem) and requests (friends asking for help),
	/// at most requestLimitByCategory of each, and rebuilds the list whenever
	/// FacebookRequestsManager reports a change.
	/// </summary>
	public class FacebookRequestPopup : MonoBehaviour
	{
		public static int requestLimitByCategory = 5;

		public UIGrid grid;
		public GameObject requestItemPrefab;
		public GameObject labelNoRequests;

		void OnEnable()
		{
			FacebookRequestsManager.instance.OnFacebookRequestsReady += Refresh;
			Refresh();
		}

		void OnDisable()
		{
			FacebookRequestsManager.instance.OnFacebookRequestsReady -= Refresh;
		}

		public void Refresh()
		{
			for (int i = grid.transform.childCount - 1; i >= 0; i--)
			{
				GameObject row = grid.transform.GetChild(i).gameObject;
				row.SetActive(false);
				Destroy(row);
			}

			int rows = AddRows(FacebookRequestsManager.instance.facebookReplies) + AddRows(FacebookRequestsManager.instance.facebookRequests);
			labelNoRequests.SetActive(rows == 0);
			grid.Reposition();
		}

		int AddRows(List<PuzzleFacebookRequest> requests)
		{
			int count = Mathf.Min(requests.Count, requestLimitByCategory);
			for (int i = 0; i < count; i++)
			{
				NGUITools.AddChild(grid.gameObject, requestItemPrefab).GetComponent<FBRequestItem>().Init(requests[i]);
			}
			return count;
		}

		public void Close()
		{
			gameObject.SetActive(false);
		}
	}
}
