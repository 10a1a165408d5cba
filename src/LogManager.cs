using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Reports failed cloud calls: each faulted result dictionary is written to the log, one line per
/// report.
/// </summary>
public class LogManager : MonoBehaviour
{
	public static LogManager Instance;

	void Awake()
	{
		if(Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
	}

	public void SendError(Dictionary<string, object> cloudResult)
	{
		StringBuilder sb = new StringBuilder("Cloud call failed:");
		foreach(KeyValuePair<string, object> pair in cloudResult)
		{
			sb.Append(" ").Append(pair.Key).Append("=").Append(pair.Value);
		}
		Debug.LogError(sb.ToString());
	}
}
