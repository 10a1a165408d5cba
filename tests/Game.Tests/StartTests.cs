using System.IO;
using System.Linq;
using UnityEngine;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestHost
{
	/// Starts the program as the host does, in a fresh data folder, and runs until the menu scene has started.
	public static string Boot(string data = null)
	{
		data = data ?? Directory.CreateTempSubdirectory("game").FullName;
		// A start is a new process: the game's cache of loaded objects begins empty (each data folder reuses the same ids).
		ParseClass.loadedParseObjects.Clear();
		HostProgram.Boot(data);
		Engine.Frame();
		return data;
	}
}

public class StartTests
{
	[Fact]
	public void SceneZeroLoadsTheMenuWhichShowsItsCurrentPanelAndReturnsToItOnBack()
	{
		TestHost.Boot();
		Assert.Equal(1, Application.loadedLevel);
		MenuManager menu = MenuManager.instance;
		CustomPanel first = menu.currentPanel;
		Assert.True(first.gameObject.activeSelf);
		Assert.All(menu.panels.Where(p => p != first), p => Assert.False(p.gameObject.activeSelf));

		CustomPanel other = menu.panels.First(p => !(p is CustomPopUp) && p != first);
		menu.MoveToPanel(other);
		Assert.True(other.gameObject.activeSelf);
		Assert.False(first.gameObject.activeSelf);
		menu.Back();
		Assert.Same(first, menu.currentPanel);
		Assert.True(first.gameObject.activeSelf);
		Assert.False(other.gameObject.activeSelf);
	}
}
