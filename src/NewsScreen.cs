/*
 * Shows the news entries held by NewsManager as rows in an NGUI grid, reusing row objects through
 * a pool. On the first enable, Init builds one row per entry and installs a sort that puts newer
 * dates first. Later enables, and every delete callback, run Refresh instead, which rebinds the
 * rows to the current entries and moves spare rows into the pool. AddNewsInstance takes a pooled
 * row when one exists and instantiates the prefab only when the pool is empty. Enabling also
 * shifts the scroll view and marks the news as read.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using I2.Loc;
using Parse;


public class NewsScreen : MonoBehaviour {

	public GameObject prefabNews;
	public GameObject gridGameObject;
	public GameObject poolGameObject;
	public UIScrollView scrollView;
	
	/// <summary>
	/// Stays false until Init has run once; OnEnable uses it to choose between building the rows
	/// and refreshing them.
	/// </summary>
	private bool init = false;
		
	public List<NewsItem> newsInstanceList = new List<NewsItem>();
	/// <summary>
	/// Rows taken out of the grid are parented under poolGameObject and kept here; AddNewsInstance
	/// always reuses the one at index 0 first.
	/// </summary>
	public List<NewsItem> poolNewsInstanceList = new List<NewsItem>();

	void OnEnable(){
		if(BottomTopBarsPanel.instance != null){
			BottomTopBarsPanel.instance.ActiveMainMenuButton(5);
			BottomTopBarsPanel.instance.SetSectionColor(ColorManager.UIRed);
		}

		if(!init){
			Init();
		}else{
			Refresh();
		}

		scrollView.MoveAbsolute(scrollView.panel.cachedTransform.position * -1);

		NewsManager.Instance.MarkAsReaded();
	}


	public void OnDisable(){
		BottomTopBarsPanel.instance.HideSectionColor();
		BottomTopBarsPanel.instance.HideSectionName();

	}

	void Init(){
		foreach(string key in NewsManager.Instance.news.Keys){
			News news = NewsManager.Instance.news[key];
			AddNewsInstance(news);
		}

		UIGrid uiGrid = gridGameObject.GetComponent<UIGrid>();
		
		uiGrid.sorting = UIGrid.Sorting.Custom;
		// If x is older than y the result is 1, so y is placed first; equal dates give 0 and keep
		// no particular order.
		uiGrid.onCustomSort = delegate(Transform x, Transform y) {
			News nx = x.GetComponent<NewsItem>().news;
			News ny = y.GetComponent<NewsItem>().news;
			if(nx.date < ny.date) 
			{
				return 1;
			}
			else if(nx.date > ny.date) 
			{
				return -1;
			}
			return 0;
		};
		
		uiGrid.Reposition();
		
		init = true;
	
	}

	public void Refresh(){
		int count = 0;
		
		foreach(string key in NewsManager.Instance.news.Keys){
			News news = NewsManager.Instance.news[key];
			// count pairs each entry with a row by position. For example, with 5 rows and 3
			// entries, rows 0 to 2 are rebound, and rows 3 and 4 are moved to the pool and then
			// removed by RemoveRange(3, 2).
			if(count < newsInstanceList.Count){
				newsInstanceList[count].Init(news);
			}else{
				AddNewsInstance(news);
			}
			count ++;
		}
		
		Debug.Log(count +" "+ (newsInstanceList.Count - count));
		for(int i = count; i < newsInstanceList.Count; i++){
			NewsItem newsInstance = newsInstanceList[i];
			newsInstance.transform.parent = poolGameObject.transform;
			poolNewsInstanceList.Add(newsInstance);
		}
		
		// This has to run after the pooling loop, which still reads the surplus entries from the
		// list.
		newsInstanceList.RemoveRange(count, newsInstanceList.Count - count);
		
		gridGameObject.GetComponent<UIGrid>().Reposition();
	}
	

	private void AddNewsInstance(News news){
		if(poolNewsInstanceList.Count == 0){
			GameObject newObject = NGUITools.AddChild(gridGameObject, prefabNews);
			NewsItem newsItem = newObject.GetComponent<NewsItem>();
			newsItem.Init(news);
			// Only a freshly created row gets the delete handler; pooled rows were created on this
			// path, so they already have it.
			newsItem.buttonDelete.onClick.Add(new EventDelegate(this, "OnNewsCloseClicked"));
			newsInstanceList.Add (newsItem);
		}else{
			NewsItem newsItem = poolNewsInstanceList[0];
			newsItem.Init(news);
			newsInstanceList.Add(newsItem);
			// The row is parented back under the grid so that Reposition lays it out again.
			newsItem.transform.parent = gridGameObject.transform;
			poolNewsInstanceList.RemoveAt(0);
		}
	}

	public void OnAllNewsCloseClicked(){
		NewsManager.Instance.DeleteAllNews(OnNewsClosed);
	}

	public void OnNewsCloseClicked(){
		UIButton buttonPressed = UIButton.current;
		// The row's NewsItem is looked up on the parent of the pressed button, so the delete
		// button must be a direct child of the row.
		NewsManager.Instance.DeleteNews(buttonPressed.transform.parent.GetComponent<NewsItem>().news, OnNewsClosed);
	}

	private void OnNewsClosed(){
		Refresh();
	}


}
