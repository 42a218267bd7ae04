/*
 * Builds, runs and tears down a 10x10 tile puzzle under this object, and routes keyboard shortcuts
 * to the scene's buttons and views. TweenLevel turns a level string into Tile children, one
 * character per cell. StartSimulation rebuilds the tile list from the children, counts finish
 * tiles and spawns balls. CheckForWin counts those finish tiles down, and at zero either sends an
 * edited level toward the tweet box or saves progress and advances in play. Initialize must run
 * first, because it creates both lists and stores the SceneManager that every other method reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

public class Level : MonoBehaviour {

	/// <summary>
	/// Tiles currently in play; in a simulation it is kept sorted by RefreshTileData, and each tile
	/// gets this same list through Reset.
	/// </summary>
	private List<Tile> tiles;
	/// <summary>
	/// Balls spawned by CreateBalls; ClearBalls tweens them out and empties this list.
	/// </summary>
	private List<Ball> balls;
	private SceneManager scene;
	/// <summary>
	/// Read by the Space shortcut to choose between stopping and starting, and cleared again by
	/// ShowButtonsAfterDelay after a win animation.
	/// </summary>
	public bool IsSimulating = false;
	
	public Tile SelectedTile
	{
		get;
		private set;
	}
	
	public string CurrentLevelString
	{
		get;
		private set;
	}
	
	private int finishTilesRemaining;	/* Decrements as they are reached, so when it's 0 you win. */
	
	/// <summary>
	/// Clears existing Tile and Ball children but keeps other children, and resets both lists.
	/// </summary>
	public void Initialize(SceneManager scene)
	{
		this.scene = scene;
		
		/* You may call Initialize again to start a fresh tile scene. */
		foreach(Transform child in transform)
		{
			// Only Tile and Ball children are destroyed; any other child under this transform
			// survives a re-initialize.
			if(child.GetComponent<Tile>() != null || child.GetComponent<Ball>() != null)
				Destroy(child.gameObject);
		}
		
		tiles = new List<Tile>();
		balls = new List<Ball>();
	}
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape fires the "Pressed" trigger of the button that backs out of the current view,
			// but in Play it quits the application.
			switch(scene.CurrentView)
			{
				case SceneManager.View.Play:
					Application.Quit();
					break;
				case SceneManager.View.Edit:
					scene.Buttons["Edit"].GetComponent<Animator>().SetTrigger("Pressed");
					break;
				case SceneManager.View.TwitterList:
					scene.Buttons["Levels"].GetComponent<Animator>().SetTrigger("Pressed");
					break;
				case SceneManager.View.TweetBox:
					scene.Buttons["TweetBoxBack"].GetComponent<Animator>().SetTrigger("Pressed");
					break;
				case SceneManager.View.Settings:
					scene.Buttons["Settings"].GetComponent<Animator>().SetTrigger("Pressed");
					break;
				case SceneManager.View.Preview:
					scene.Buttons["Preview"].GetComponent<Animator>().SetTrigger("Pressed");
					break;
			}
		}
		
		// p for picture
		if(Input.GetKeyDown(KeyCode.P))
		{
			StartCoroutine("TakeScreenShot", true);
		}
		if(Input.GetKeyDown(KeyCode.O))
		{
			StartCoroutine("TakeScreenShot", false);
		}
	
		// Every shortcut below is ignored while the tweet box is open, or when Initialize has not
		// set a scene yet.
		if(scene == null || scene.CurrentView == SceneManager.View.TweetBox)
			return;
		
		if(Input.GetKeyDown(KeyCode.RightArrow))
			NextLevel();
		if(Input.GetKeyDown(KeyCode.LeftArrow))
			PreviousLevel();
		
		if(Input.GetKeyDown(KeyCode.Space))
		{
			if(IsSimulating)
				scene.Buttons["Simulate"].GetComponent<SimulateButton>().StopSimulation();
			else
				scene.Buttons["Simulate"].GetComponent<SimulateButton>().StartSimulation();
		}
		if(Input.GetKeyDown(KeyCode.LeftControl))
			scene.ToggleEditView();
		
		if(Input.GetKeyDown(KeyCode.Return))
		{	
			// Counts existing levels whose name contains "foo " to pick the next name; with two
			// such levels this writes "foo 2", then reloads every level from file.
			int foo = 0;
			foreach(Serializer.LevelData level in Serializer.Levels)
			{
				if(level.Name.Contains("foo "))
				{
					foo++;
				}
			}
			
			Serializer.WriteLevelToFile("foo " + foo, this.gameObject);
			Serializer.ReadAllLevelsFromFile();
		}
		
		// Tab flips whether the selected tile is movable and recolours it, only in the editor.
		if(Input.GetKeyDown(KeyCode.Tab) && SelectedTile != null
			&& scene.CurrentView == SceneManager.View.Edit)
		{
			SelectedTile.IsMovable = !SelectedTile.IsMovable;
			SelectedTile.SetShaderColor();
		}
		
		if(Input.GetKeyDown(KeyCode.Delete))
		{
			if(scene.CurrentView == SceneManager.View.Edit)
			{
				// In the editor Delete builds a full 100-cell level of 'a' tiles; elsewhere it
				// rebuilds the current level string.
				string levelString = new string('a', 100);
				TweenLevel(levelString, " ", false);
			}
			else
			{
				TweenLevel(CurrentLevelString, " ", false);
			}
		}
		
		if(Input.GetKeyDown(KeyCode.Insert) && scene.CurrentView == SceneManager.View.Edit)
		{
			// Insert fills all 100 cells with 'z' tiles, which TweenLevel creates without a
			// shadow.
			string levelString = new string('z', 100);
			TweenLevel(levelString, " ", false);
		}
		
		if(Input.GetKeyDown(KeyCode.Q))
		{
			print("tiles.Count: " + tiles.Count);
			print("transform.childCount: " + (transform.childCount-1));
		}
		
		if(Input.GetKeyDown(KeyCode.W))
		{
			print(scene.TwitterClient.AssembleTweet()
				+ "\n" + scene.TweetBox.GetLevelNameCharLimit());
		}
		
		if(Input.GetKeyDown(KeyCode.E))
		{
			scene.AudioManager.Play(AudioManager.SoundType.BigBounce);
		}
	}
	
	/// <summary>
	/// Order matters: RefreshTileData must rebuild and count tiles before each tile is reset
	/// against the list, and balls are spawned only after that.
	/// </summary>
	public void StartSimulation()
	{
		IsSimulating = true;
		RefreshTileData();
		scene.TilePanel.Hide();
		
		if(scene.CurrentView == SceneManager.View.Edit)
		{
			scene.Buttons["ToggleLock"].Hide();
			scene.Buttons["Preview"].Hide();
			scene.Buttons["ClearEditor"].Hide();
		}
		else
		{
			scene.Buttons["Clear"].Hide();
		}
			
		
		foreach(Tile tile in tiles)
		{
			// Each tile receives the whole sorted list, so the list has to be complete before the
			// first Reset call.
			tile.Reset(tiles);
		}
		
		CreateBalls();
	}
	
	/// <summary>
	/// With winAnim true the editor or Clear buttons stay hidden; after a win, TweenLevel hides
	/// buttons and ShowButtonsAfterDelay shows them again.
	/// </summary>
	public void StopSimulation(bool winAnim)
	{
		IsSimulating = false;
		scene.TilePanel.Show();
		foreach(Tile tile in tiles)
		{
			tile.Reset(tiles);
		}
		
		ClearBalls(false);
		
		if(!winAnim)
		{
			if(scene.CurrentView == SceneManager.View.Edit)
			{
				scene.Buttons["ToggleLock"].Show();
				scene.Buttons["Preview"].Show();
				scene.Buttons["ClearEditor"].Show();
			}
			else
			{
				scene.Buttons["Clear"].Show();
			}
		}
	}
	
	public void AddTile(Tile tile)
	{
		tiles.Add(tile);
	}
	
	public void RemoveTile(Tile tile)
	{
		tiles.Remove(tile);
	}
	
	/// <summary>
	/// Passing null hides the outline; otherwise the outline moves to the tile's local position.
	/// </summary>
	public void SetSelectedTile(Tile tile)
	{
		SelectedTile = tile;
		if(SelectedTile == null)
			scene.Outline.Hide();
		else
			scene.Outline.SetPosition(SelectedTile.transform.localPosition);
	}
	
	/// <summary>
	/// Rebuilds the list from the actual children, so tiles placed by the player are included and
	/// tiles still tweening out are skipped.
	/// </summary>
	private void RefreshTileData()
	{
		tiles.Clear();
		foreach(Transform child in transform)
		{
			if(child.GetComponent<Tile>() != null
				&& !child.GetComponent<Tile>().IsTweeningOut)
			{
				tiles.Add(child.GetComponent<Tile>());
			}
		}
		
		// Sort tiles by z (descending) and then by x
		tiles.Sort((Tile a, Tile b) => {
			int aX = Mathf.RoundToInt(a.transform.localPosition.x);
			int bX = Mathf.RoundToInt(b.transform.localPosition.x);
			int aZ = Mathf.RoundToInt(a.transform.localPosition.z);
			int bZ = Mathf.RoundToInt(b.transform.localPosition.z);
			
			// Negated compare gives z descending, then x ascending: a tile at z=9, x=5 sorts
			// before one at z=8, x=0, and at equal z x=2 comes before x=7.
			int result = -aZ.CompareTo(bZ);
			if(result != 0)
				return result;
			return aX.CompareTo(bX);
		});
		
		// Sets the win counter that CheckForWin decrements; a level with three finish tiles needs
		// three CheckForWin calls to win.
		finishTilesRemaining = 0;
		foreach(Tile tile in tiles)
		{
			if(tile.GetComponent<FinishTile>() != null)
				finishTilesRemaining++;
		}
		
		// Only in the editor is the level string re-serialized from the tiles, so play mode keeps
		// the string it was loaded with.
		if(scene.CurrentView == SceneManager.View.Edit)
			CurrentLevelString = Serializer.GetStringFromLevel(this.gameObject);
	}
	
	private void CreateBalls()
	{
		foreach(Tile tile in tiles)
		{
			// Each tile whose character is one of the four bracket characters spawns one ball
			// above it, at local height 2.
			if(tile.GetChar() == '{' || tile.GetChar() == '}'
				|| tile.GetChar() == '[' || tile.GetChar() == ']')
			{
				Ball ball = ((GameObject)Instantiate(Resources.Load(
					"Prefabs/ball"))).GetComponent<Ball>();
				ball.transform.parent = transform;
				ball.transform.localPosition = new Vector3(tile.transform.localPosition.x, 2, tile.transform.localPosition.z);
				ball.Initialize(scene);
				ball.TweenIn();
				balls.Add(ball);
			}
		}
	}
	
	public void NextLevel()
	{
		scene.ListBox.SetCurrentLevelIndex(scene.ListBox.CurrentLevelIndex + 1);
		scene.ListBox.LoadCurrentLevel(false);
	}
	
	public void PreviousLevel()
	{
		scene.ListBox.SetCurrentLevelIndex(scene.ListBox.CurrentLevelIndex - 1);
		scene.ListBox.LoadCurrentLevel(false);
	}
	
	/// <summary>
	/// Called once per finish tile reached; after the count reaches zero, further calls decrement
	/// it below zero and never fire the win again until RefreshTileData resets it.
	/// </summary>
	public void CheckForWin()
	{
		if(--finishTilesRemaining == 0)
		{
			scene.Buttons["Simulate"].GetComponent<SimulateButton>().StopSimulation(true, true);
			
			if(scene.CurrentView == SceneManager.View.Edit)
			{
				// A level can only be tweeted once at least one tile is movable; with none, the
				// player is told to unlock tiles and the lock button returns.
				int totalMovableTiles = 0;
				foreach(Tile tile in tiles)
				{
					if(tile.IsMovable)
						totalMovableTiles++;
				}
				
				// A user who is not logged in is sent to log in first, even when the level has
				// movable tiles.
				if(!scene.TwitterClient.IsLoggedIn)
				{
					scene.Buttons["ToggleLock"].Show();
					scene.TwitterClient.LogIn();
				}
				else if(totalMovableTiles == 0)
				{
					scene.Buttons["ToggleLock"].Show();
					scene.Popup.Show(Config.MessageUnlockTiles, 6);
				}
				else
				{
					scene.Buttons["Simulate"].GetComponent<SimulateButton>().Reset();
					StopSimulation(true);
					scene.SetView(SceneManager.View.TweetBox);
				}
			}
			else if(scene.CurrentView == SceneManager.View.Play)
			{
				scene.SaveManager.Save(scene.ListBox.GetCurrentLevelSaveString());
				
				try
				{
					// Any exception from the ad counter is swallowed so saving and advancing still
					// happen.
					scene.IncrementCounterAndShowAd();
				}
				catch {}
				
				if(scene.ListBox.CurrentLevelTab == ListTab.TabType.BuiltIn)
				{
					scene.ListBox.TickCurrentLevel();
					
					// On the last built-in level the player is sent to the level list instead of
					// advancing.
					if(scene.ListBox.CurrentLevelIndex == Serializer.Levels.Length - 1)
					{
						UniRate.Instance.LogEvent(true);
						scene.Popup.Show("Done with the built-in levels? You can find more on Twitter.", 4);
						scene.Buttons["Levels"].GetComponent<Animator>().SetTrigger("Pressed");
					}
					else if(scene.ListBox.CurrentLevelIndex == 15
						|| scene.ListBox.CurrentLevelIndex == 30
						|| scene.ListBox.CurrentLevelIndex == 45
						|| scene.ListBox.CurrentLevelIndex == 60)
					{
						UniRate.Instance.LogEvent(true);
					}
					
					if(scene.ListBox.CurrentLevelIndex != Serializer.Levels.Length - 1)
					{
						scene.ListBox.SetCurrentLevelIndex(scene.ListBox.CurrentLevelIndex + 1);
						scene.ListBox.LoadCurrentLevel(true);
					}
				}
				else
				{
					// Levels from the other tabs are ticked later, once the list box has opened.
					scene.TickCurrentLevelAfterListBoxShown = true;
					scene.Buttons["Levels"].GetComponent<Animator>().SetTrigger("Pressed");
				}
			}
	
		}
	}
	
	/// <summary>
	/// Replaces whatever is on the board with the level in levelString; winAnim selects the
	/// delayed, ball-centred tween-out used after a win.
	/// </summary>
	public void TweenLevel(string levelString, string levelName, bool winAnim)
	{
		CurrentLevelString = levelString;
		scene.TilePanel.Clear();
		
		if(winAnim)
		{
			scene.Buttons["Levels"].Hide();
			scene.Buttons["Edit"].Hide();
			scene.Buttons["Settings"].Hide();
			scene.Buttons["Clear"].Hide();
			scene.Buttons["Simulate"].GetComponent<Animator>().ResetTrigger("Pressed");
			scene.Buttons["Simulate"].GetComponent<Animator>().ResetTrigger("Normal");
			scene.Buttons["Simulate"].Hide();
		}
		
		if(tiles.Count > 0)
		{
			if(!winAnim)
			{
				foreach(Tile tile in tiles)
				{
					tile.TweenOut();
				}
			}
			else
			{
				// Pair each ball with a tile in tiles and tween them out in order of their distance from each other
				foreach(Tile tile in tiles)
				{
					// Each tile's delay is the smallest over all balls of 1 +
					// WinAnimationInitialDelay + distance/12, so nearer tiles leave first; a tile
					// 6 units from the closest ball waits WinAnimationInitialDelay + 1.5. With no
					// balls the delay stays 99.
					float tweenOutDelay = 99;
					foreach(Ball ball in balls)
					{
						float distanceFromBall = Vector2.Distance(new Vector2(tile.transform.position.x, tile.transform.position.z),
							new Vector2(ball.transform.position.x, ball.transform.position.z));
						tweenOutDelay = Mathf.Min(tweenOutDelay, 1 + Config.WinAnimationInitialDelay + distanceFromBall/12);
					}
					tile.TweenOut(tweenOutDelay);
				}
			}
			
			// Old tiles stay as children while they tween out, but leave the list immediately so
			// the new level starts with an empty list.
			tiles.Clear();
			ClearBalls(winAnim);
		}
		
		
		// After a win the new tiles wait until the old ones have left; this same delay later
		// brings the buttons back.
		float tileTweenInDelay = winAnim ? (2.4f + Config.WinAnimationInitialDelay) : 0.7f;
		
		for(int i = 0; i < CurrentLevelString.Length; i++)
		{
			char tileChar = CurrentLevelString[i];
			
			// Convert | to !
			if(tileChar == '|')
				tileChar = '!';
				
			// The prefab name uses the lower-case character; case only decides movability further
			// down.
			Tile tile = ((GameObject)Instantiate(Resources.Load(
				"Prefabs/tile_" + char.ToLower(tileChar)))).GetComponent<Tile>();
				
			tile.transform.parent = transform;
			
			// Character i fills row x = 9 - i/10 and column z = 9 - i%10, so a 100-character
			// string covers the 10x10 board; i=23 lands at x=7, z=6.
			tile.transform.localPosition = new Vector3(9-(i/10), 0, 9-(i%10));
			
			// Scale starts at zero so TweenIn can grow the tile into view.
			tile.transform.localScale = Vector3.zero;
			tile.Initialize(scene);
			tile.TweenIn(tileTweenInDelay);
			
			if(char.ToLower(tileChar) != 'z')
				QuadShadow.Create(tile.gameObject, false);
			if(char.IsUpper(tileChar))
				tile.IsMovable = true;
			
			tile.SetShaderColor();
			tiles.Add(tile);
		}
		
		foreach(Tile tile in tiles)
		{
			tile.Reset(tiles);
		}
		
		SetTileButtons(winAnim);
		
		if(scene.CurrentView != SceneManager.View.Edit)
		{
			// Outside the editor movable tiles are removed at once; the tile panel, filled from
			// the upper-case characters, supplies them to the player.
			DestroyMovableTiles(false);
			
			if(!string.IsNullOrEmpty(levelName))
				scene.LevelName.Show(levelName, 2, tileTweenInDelay-0.2f);
		}
		
		TutorialCheck();
		
		if(winAnim)
			StartCoroutine(ShowButtonsAfterDelay(2.4f + Config.WinAnimationInitialDelay));
	}
	
	/// <summary>
	/// Fills the tile panel: in play, one button per distinct upper-case character in the level,
	/// and in the editor a fixed palette of 19 tiles.
	/// </summary>
	private void SetTileButtons(bool winAnim)
	{
		scene.TilePanel.Clear();
		
		if(scene.CurrentView != SceneManager.View.Edit)
		{
			List<char> tileChars = new List<char>();
			foreach(char c in CurrentLevelString)
			{
				// Duplicates are skipped and the result is sorted, so "aBcBA" yields A then B,
				// added as 'a' in slot 0 and 'b' in slot 1.
				if(char.IsUpper(c) && !tileChars.Contains(c))
					tileChars.Add(c);
			}
			tileChars.Sort((char a, char b) => { return a.CompareTo(b); });
			
			for(int i = 0; i < tileChars.Count; i++)
				scene.TilePanel.Add(char.ToLower(tileChars[i]), i, CurrentLevelString, winAnim);
		}
		else
		{
			scene.TilePanel.Add('[', 0, CurrentLevelString, winAnim);
			scene.TilePanel.Add(']', 1, CurrentLevelString, winAnim);
			scene.TilePanel.Add('{', 2, CurrentLevelString, winAnim);
			scene.TilePanel.Add('}', 3, CurrentLevelString, winAnim);
			scene.TilePanel.Add('!', 4, CurrentLevelString, winAnim);
			scene.TilePanel.Add('h', 5, CurrentLevelString, winAnim);
			scene.TilePanel.Add('g', 6, CurrentLevelString, winAnim);
			scene.TilePanel.Add('a', 7, CurrentLevelString, winAnim);
			scene.TilePanel.Add('c', 8, CurrentLevelString, winAnim);
			scene.TilePanel.Add('d', 9, CurrentLevelString, winAnim);
			scene.TilePanel.Add('e', 10, CurrentLevelString, winAnim);
			scene.TilePanel.Add('f', 11, CurrentLevelString, winAnim);
			scene.TilePanel.Add('b', 12, CurrentLevelString, winAnim);
			scene.TilePanel.Add('m', 13, CurrentLevelString, winAnim);
			scene.TilePanel.Add('k', 14, CurrentLevelString, winAnim);
			scene.TilePanel.Add('l', 15, CurrentLevelString, winAnim);
			scene.TilePanel.Add('i', 16, CurrentLevelString, winAnim);
			scene.TilePanel.Add('j', 17, CurrentLevelString, winAnim);
			scene.TilePanel.Add('n', 18, CurrentLevelString, winAnim);
		}
	}
	
	
	/// <summary>
	/// Restores the buttons TweenLevel hid for a win, after the same delay used for the new tiles'
	/// tween-in.
	/// </summary>
	IEnumerator ShowButtonsAfterDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		scene.Buttons["Levels"].Show();
		scene.Buttons["Edit"].Show();
		scene.Buttons["Settings"].Show();
		scene.Buttons["Clear"].Show();
		scene.Buttons["Simulate"].Show();
		scene.Buttons["Simulate"].GetComponent<Animator>().Play("Enabled1");
		IsSimulating = false;
	}
	
	/// <summary>
	/// With tweenOutSmoothly each removed tile returns one count to its panel button; otherwise the
	/// objects are destroyed with no count change.
	/// </summary>
	public void DestroyMovableTiles(bool tweenOutSmoothly)
	{
		// Gather list of movable tiles so we don't mess with the loop
		List<Tile> tilesToRemove = new List<Tile>();
		
		foreach(Tile tile in tiles)
		{
			if(tile.IsMovable)
				tilesToRemove.Add(tile);
		}
		
		// Removal happens in this second loop because removing from a List while enumerating it
		// with foreach throws.
		foreach(Tile tile in tilesToRemove)
		{
			if(tweenOutSmoothly)
			{
				tile.TweenOut();
				scene.TilePanel.IncrementTileButtonCount(tile.GetChar());
			}
			else
			{
				Destroy(tile.gameObject);
			}
			
			tiles.Remove(tile);
		}
	}
	
	/// <summary>
	/// Tutorial mode is on only for the first built-in level, viewed in Play or from the level
	/// list.
	/// </summary>
	void TutorialCheck()
	{
		if(scene.ListBox.CurrentLevelIndex == 0
			&& scene.ListBox.CurrentLevelTab == ListTab.TabType.BuiltIn
			&& (scene.CurrentView == SceneManager.View.Play
				|| scene.CurrentView == SceneManager.View.TwitterList))
		{
			scene.Outline.EnableTutorialMode();
		}
		else
		{
			scene.Outline.DisableTutorialMode();
		}
	}
	
	private void ClearBalls(bool winAnim)
	{
		foreach(Ball ball in balls)
		{
			if(winAnim)
				ball.WinTweenOut();
			else
				ball.TweenOut();
		}
		balls.Clear();
	}
	
	/**
	 * Takes a screenshot and puts it in your desktop.
	 */
	IEnumerator TakeScreenShot(bool WithUI)
	{
		// Waiting for the end of the frame lets ReadPixels copy the fully rendered frame, UI
		// included.
		yield return new WaitForEndOfFrame();
		
		string filePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
		
		// Keeps the games iterations of pics filed 
		int i = 0;
		// Picks the first unused name from Socioball0.png to Socioball99.png; if all exist, i
		// stops at 100 and Socioball100.png is written.
		while(i < 100)
		{
			if(File.Exists(filePath+"/Socioball"+i+".png") == false) break;
			++i;
		}
		
		var path = filePath + "/Socioball" + i + ".png";
		
		if(WithUI)
		{
			int width = Screen.width;
			int height = Screen.height;
			Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
			tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
			tex.Apply();
			var bytes = tex.EncodeToPNG();
			File.WriteAllBytes(path, bytes);		
			
			Destroy(tex);
		}
		else
		{
			// The no-UI branch asks Unity for a capture at four times the screen resolution.
			Application.CaptureScreenshot(path, 4);
		}
		
	}
}
