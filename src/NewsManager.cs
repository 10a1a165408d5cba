/*
 * Keeps the player's news items in a dictionary keyed by object id, fills it from the
 * "GetUserNews" cloud call, and persists each item's id and read flag to an ES2 save under the
 * "news" key. UpdateNews fetches the list, and OnNewsUpdated builds News objects for ids not yet
 * held. It then calls Load so that saved read flags overwrite the fresh false values, and saves if
 * anything was added. Deletions remove items locally at once, and the file is saved only when the
 * server reports no fault. Awake keeps a single instance, and event subscribers are dropped on
 * each level load.
 */
using UnityEngine;
using System.Collections.Generic;
using Parse;

public class NewsManager : MonoBehaviour
{
	/// <summary>
	/// Load deletes a save that has no fileVersion or a lower one instead of reading it.
	/// </summary>
	public const int newsFileVersion = 2;
	public const string SAVE_KEY = "news";

	public static NewsManager Instance;

	public Dictionary<string, News> news = new Dictionary<string, News>() { };
	
	/// <summary>
	/// Only one pending callback is kept per kind. A later call with a non-null callback replaces
	/// it, while a null argument leaves the previous one in place, so that one may run again.
	/// </summary>
	System.Action updateNewsCallback;
	System.Action deleteNewsCallback;

	private void Awake()
	{
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}

		Instance = this;
	}

	public event System.Action<News> OnNewsAdded;
	public event System.Action OnNewsReaded;

	#region News Control
	public void AddNews(News newNews)
	{
		// A duplicate id leaves the stored item and its read flag untouched, yet OnNewsAdded still
		// fires with the passed item.
		if (!news.ContainsKey(newNews.objectId))
		{
			newNews.isRead = false;
			news.Add(newNews.objectId, newNews);
		}

		if (OnNewsAdded != null)
		{
			OnNewsAdded(newNews);
		}
	}
	
	public void MarkAsReaded()
	{
		foreach (var n  in news.Values)
		{
			n.isRead = true;
		}

		Save();

		if (OnNewsReaded != null)
		{
			OnNewsReaded();
		}
	}
	#endregion
	
	#region Delete News
	public void DeleteNews(News news, System.Action callback = null)
	{
		if (callback != null)
		{
			deleteNewsCallback = callback;
		}
		
		// The item leaves memory before the server answers, so a faulted call leaves it gone
		// locally but still listed in the save.
		this.news.Remove(news.objectId);
		
		ParseManager.instance.CallTask("RemoveOneUserNews", new Dictionary<string, object>() { {"newsId", news.objectId} }, OnNewsDeleted);
	}

	public void DeleteAllNews(System.Action callback = null)
	{
		if (callback != null)
		{
			deleteNewsCallback = callback;
		}
		
		this.news.Clear();
		
		ParseManager.instance.CallTask("RemoveAllUserNews", new Dictionary<string, object>(), OnNewsDeleted);
	}
	
	private void OnNewsDeleted(Dictionary<string, object> d)
	{
		// Only a non-faulted result saves, but the callback runs either way.
		if(!bool.Parse(d["faulted"].ToString()))
			Save();
		
		if(deleteNewsCallback != null)
			deleteNewsCallback();
	}
	#endregion

	#region Save / Load
	public void Save()
	{
		// apaga o save antigo e grava um novo 
		if (ES2.Exists(SAVE_KEY))
		{
			ES2.Delete(SAVE_KEY);
		}

		using (ES2Writer writer = ES2Writer.Create(SAVE_KEY, new ES2Settings()))
		{
			// The count, owner id and version head the file. Each item then gets tags suffixed
			// with its index, so three items give objectId_0 to objectId_2 and isRead_0 to
			// isRead_2.
			writer.Write(news.Count, "newsCount");
			writer.Write(ParseManager.instance.parseUser.ObjectId, "userId");
			writer.Write(newsFileVersion, "fileVersion");
			
			int loop = 0;
			foreach (var n in news.Values)
			{
				writer.Write(n.objectId, "objectId_" + loop);
				writer.Write(n.isRead.ToString(), "isRead_" + loop);
				loop++;
			}
			
			writer.Save();
		}
	}

	public void Load()
	{
		// Lé o arquivo normal
		if (ES2.Exists(SAVE_KEY))
		{
			using (ES2Reader reader = ES2Reader.Create(SAVE_KEY, new ES2Settings()))
			{
				int newsCount = reader.Read<int>("newsCount");
				string userId = reader.Read<string>("userId");

				// The count and user id are already read before this check. An outdated file is
				// deleted and no read flags are applied.
				if (!reader.TagExists("fileVersion") || reader.Read<int>("fileVersion") < newsFileVersion)
				{
					ES2.Delete(SAVE_KEY);
					return;
				}

				// Flags go only to ids already in the dictionary, and only for the current user's
				// file, so Load must follow a fetch. Saved ids that are no longer present are
				// skipped.
				if (newsCount > 0 && userId == ParseManager.instance.parseUser.ObjectId)
				{
					for (int i = 0; i < newsCount; i++)
					{
						string objectId = reader.Read<string>("objectId_" + i);
						bool isRead = bool.Parse(reader.Read<string>("isRead_" + i));
						
						if(news.ContainsKey(objectId))
							news[objectId].isRead = isRead;
					}
				}
			}
		}
		else
		{
			// With no file yet, one is written from the current dictionary.
			Save();
		}
	}
	#endregion
	
	void OnLevelWasLoaded(int level)
	{
		// Clearing both events drops subscribers from the previous scene, so they are not called
		// after it unloads.
		OnNewsAdded = null;
		OnNewsReaded = null;
	}

	#region Parse

	public void UpdateNews(System.Action callback)
	{
		if (callback != null)
		{
			updateNewsCallback = callback;
		}

		ParseManager.instance.CallTask("GetUserNews", new Dictionary<string, object>(), OnNewsUpdated);
	}

	private void OnNewsUpdated(Dictionary<string, object> result)
	{
		if (!bool.Parse(result["faulted"].ToString()))
		{
			bool hasNewNews = false;

			foreach (var dicNews in result["data"] as List<object>)
			{
				ParseObject news = dicNews as ParseObject;
				Dictionary<string, object> message = new Dictionary<string, object>();

				// Items that carry a "message" dictionary use it directly. Others supply Spanish
				// and English strings, and the English text fills every other language.
				if (news.ContainsKey("message"))
				{
					message = news.Get<Dictionary<string, object>>("message");
				}
				else
				{
					message.Add("Spanish", news.Get<string>("message_es"));
					message.Add("English", news.Get<string>("message_en"));
					message.Add("Italian", news.Get<string>("message_en"));
					message.Add("Portuguese", news.Get<string>("message_en"));
					message.Add("German", news.Get<string>("message_en"));
					message.Add("French", news.Get<string>("message_en"));
				}


				if (!this.news.ContainsKey(news.ObjectId))
				{
					News.Type newsType = Instance.GetNewsTypeFromPushCode(news.Get<int>("code"));

					System.Action buttonFunc = null;

					// Only achievement items get a button action, which opens the achievements
					// panel.
					if (newsType == News.Type.Achievement)
						buttonFunc += GoToAchievementPanel;
				
					News newNews = new News(news.CreatedAt.Value.ToLocalTime(),
                        message,
						newsType,
						news.ObjectId,
						buttonFunc);

					newNews.isRead = false;
					this.news.Add(newNews.objectId, newNews);

					hasNewNews = true;
				}
			}

			// Exceptions from Load are swallowed, so a bad save can't block the callback. The new
			// items then simply stay unread.
			try
			{
				Instance.Load();
			}
			catch (System.Exception)
			{
			}

			if (hasNewNews)
			{
				Instance.Save();
			}
			
			if(updateNewsCallback != null)
				updateNewsCallback();
		}
		else if(updateNewsCallback != null)
		{
			updateNewsCallback();
		}
	}

	#endregion

	public News.Type GetNewsTypeFromPushCode(int code)
	{

		// Integer division keeps the hundreds: code 412 gives 4 (Achievement) and 250 gives 2
		// (Championship). Every other category falls to Other.
		int categoryCode = code / 100;

		switch (categoryCode)
		{
			case 2:
				return News.Type.Championship;
			case 3:
				return News.Type.Other;
			case 4:
				return News.Type.Achievement;
			case 5:
				return News.Type.Other;
			default:
				return News.Type.Other;
		}
	}


	public void GoToAchievementPanel()
    {
		MenuManager.instance.MoveToPanel(MenuManager.instance.GetPanel("17. Achievements"));
    }

    public int GetUnreadNewsAmount()
    {
		int unread_news = 0;

        foreach(News n in news.Values)

		{
            if (!n.isRead)
			    unread_news++;
		}

        return unread_news;
	}
}

#region News Scheduling

[System.Serializable]
public class News
{
	public enum Type
	{
		Other,
		Sticker,
		Championship,
		Division,
		PlayerTired,
		PlayerRecovered,
        Achievement
	}

	public string objectId;
	public System.DateTime date;
	public Dictionary<string, object> message;
	public bool isRead;
	public System.Action buttonFunction;

	public News.Type type;

	public News(System.DateTime date,
		Dictionary<string, object> message,
	            News.Type type,
	            string objectId = "nothing",
        System.Action buttonFunc = null)
	{
		this.date = date;
		this.message = message;
		this.type = type;
		this.objectId = objectId;

		buttonFunction = buttonFunc;
	}



    public string GetLocalizedText()
    {
        // The current I2 Localization language name is tried first, then "English", then a fixed
        // placeholder.
        if (message.ContainsKey(I2.Loc.LocalizationManager.CurrentLanguage))
            return message[I2.Loc.LocalizationManager.CurrentLanguage].ToString();
        else if (message.ContainsKey("English"))
            return message["English"].ToString();
        else
            return "No text";
    }

	public override string ToString()
	{

		string appendMessages = "" + "objectId: " + objectId + " | date: " + date + " | isRead: " + isRead + " | ";

		foreach (string k in message.Keys)
		{
			appendMessages += "message (" + k + "): " + message[k];
		}

		return appendMessages;
	}
}
#endregion
