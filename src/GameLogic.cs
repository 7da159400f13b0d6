/*
 * Runs one level of a column-based candy game as a Unity component. Awake picks and instantiates
 * the level and sets its move and time limits. Start builds the cell grid, marks one generator
 * cell per column, fills candies, positions the scrolling holder, then starts play at once or
 * after a mission popup. Each frame Update recomputes the visible row window, advances the clock,
 * drops candies through Fall, and once the board is settled and unlocked runs the after-move pass,
 * hints, win and lose checks. Paired counters (locked, inputIsBlocked, lockedFall, timerLock),
 * taken and released by coroutines such as ShiftLevel and the rocket flights, gate most of these
 * steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Platform.Utility;

using UnityEngine;

using Object = UnityEngine.Object;

public class GameLogic : MonoBehaviour
{
	/// <summary>
	/// Height of the visible row window; boards with more rows scroll through it, shorter boards
	/// hide the borders and floor.
	/// </summary>
	public const int MaxVerticalVisibleRows = 9;
	public GUISkin skin;
	public bool forceProd;

	/// <summary>
	/// Grid offset where x is a column step and y a row step; fields left unset stay zero, so each
	/// table entry below moves along one axis.
	/// </summary>
	public struct XY
	{
		internal int x;
		internal int y;
	}

	/// <summary>
	/// The four orthogonal offsets, read by OnNeighbourKilled4.
	/// </summary>
	public static XY[] Neighbours4 =
	{
		new XY {x = -1},
		new XY {x = 1},
		new XY {y = -1},
		new XY {y = 1},
	};

	/// <summary>
	/// The same four orthogonal offsets followed by the four diagonals, read by OnNeighbourKilled8.
	/// </summary>
	public static XY[] Neighbours8 =
	{
		new XY {x = -1},
		new XY {x = 1},
		new XY {y = -1},
		new XY {y = 1},
		new XY {x = -1, y = -1},
		new XY {x = 1, y = 1},
		new XY {x = 1, y = -1},
		new XY {x = -1, y = 1},
	};

	/// <summary>
	/// Replaced by a fresh one-second Timer whenever input gets blocked, so CheckLoseCoroutine only
	/// decides once a second has passed since the last blocking.
	/// </summary>
	private Timer checkLoseTimer = new Timer();

	private static ProjectConfig config;

	/// <summary>
	/// Spell whose button is shown as selected together with CustomTouch; SetCustomTouchCallback
	/// deselects it when a different spell replaces it.
	/// </summary>
	private SpellKind customTouchSpell;

	/// <summary>
	/// Non-null while a targeted booster waits for its target; CastBooster refuses new boosters and
	/// ShowHint shows no hint while it is set.
	/// </summary>
	public Func<Cell, bool> CustomTouch;

	/// <summary>
	/// Progress toward a free refill booster, raised by AddRocketStars and reset to zero once it
	/// passes ScoresSetup.StarPerRefillSpell.
	/// </summary>
	internal int rocketStars;

	/// <summary>
	/// Preview rocket shown while the player picks a target; the rocket coroutines take it over and
	/// set it back to null.
	/// </summary>
	private GameObject selectedRocket;
	private int rocketColumn;



	public LevelConfig DevLevel;
	public Transform Board;
	public Transform CandiesHolder;
	public Transform TopBorder;
	public Transform BottomBorder;
	public Transform BottomFloor;
	public List<PrefabConfig> prefabConfig;

	internal pint score = 0;

	internal pint moves = 0;
	internal pint totalNoOfJellies = 0;

	/// <summary>
	/// Setter stores the value even when negative and only logs an error; the other two counters
	/// below follow the same rule.
	/// </summary>
	internal int TotalNoOfChocolate
	{
		get
		{
			return totalNoOfChocolate;
		}
		set
		{
			totalNoOfChocolate = value;
			if (totalNoOfChocolate < 0)
			{
				Debug.LogError("totalNoOfChocolate < 0");
			}
		}
	}

	internal int TotalNoOfJellies
	{
		get
		{
			return totalNoOfJellies;
		}

		set
		{
			totalNoOfJellies = value;
			if (totalNoOfJellies < 0)
			{
				Debug.LogError("totalNoOfJellies < 0");
			}
		}
	}

	internal int TotalNoOfMovingJellies
	{
		get
		{
			return totalNoOfMovingJellies;
		}

		set
		{
			totalNoOfMovingJellies = value;
			if (totalNoOfMovingJellies < 0)
			{
				Debug.LogError("totalNoOfMovingJellies < 0");
			}
		}
	}

	internal pint totalNoOfChocolate = 0;

	internal pint totalNoOfMovingJellies = 0;

	/// <summary>
	/// Indexed [row, column], that is cells[y, x]; GetCell(x, y) takes the reverse order and
	/// returns null outside the board.
	/// </summary>
	internal Cell[,] cells;

	/// <summary>
	/// Multiplier on the level clock; TimeFreeze sets it to 0.5 and nothing here sets it back.
	/// </summary>
	float timerScale = 1f;

	/// <summary>
	/// Set when the scene runs without a campaign, editor or server level and plays DevLevel
	/// instead.
	/// </summary>
	internal bool dev;

	/// <summary>
	/// Score multiplier used by AddScore, kept between 1 and 7 and reset to 1 one second after the
	/// board settles.
	/// </summary>
	internal int ScoreMult;

	internal pfloat passedTime = 0f;

	/// <summary>
	/// Cleared by MakeMove and set again when Update runs AfterMove, so AfterMove runs once per
	/// move after the board settles.
	/// </summary>
	private bool afterMoveCalled = true;

	private bool gameEnded;

	private List<ItemCount> TargetCandies;

	public bool Paused { get; set; }

	/// <summary>
	/// Cells to notify in KillNeighbours; a HashSet so a cell hit from several sides is notified
	/// once.
	/// </summary>
	private HashSet<Cell> killedNeighbours = new HashSet<Cell>();

	/// <summary>
	/// Cells that burned during the current move; KillNeighbours skips them and then clears the
	/// set.
	/// </summary>
	private HashSet<Cell> burned = new HashSet<Cell>();

	private bool hintShowed;

	List<CandyObject> hint = new List<CandyObject>();

	/// <summary>
	/// Counter, not a flag: every BlockInput needs a matching UnblockInput before input opens
	/// again.
	/// </summary>
	private int inputIsBlocked = 0;

	/// <summary>
	/// Counter raised by rockets and the win sequence; Fall is skipped while it is above zero.
	/// </summary>
	private int lockedFall;

	private int killerRadius;

	private HashSet<CandyObject> scheduledActivations = new HashSet<CandyObject>();

	private bool CheatsAi;

	private bool gameStarted;

	private int generated;

	private int lastScoreMultIncreaseFrame;

	/// <summary>
	/// General lock counter; the settled-board checks in Update only run while it is exactly zero.
	/// </summary>
	private int locked;
	internal pint MoveLimit;
	internal pint TimeLimit;

	private int timerLock;

	private bool checkLoseStarted;

	/// <summary>
	/// Last counts seen by Update, so the GUI syncs only when a counter changes.
	/// </summary>
	private int totalNoOfJelliesPrev;

	private int totalNoOfChocolatePrev;

	/// <summary>
	/// Holder position before any shift; ShiftLevel measures and aims its movement relative to it.
	/// </summary>
	private Vector3 originalCandiesHolderPosition;

	#region shift
	/// <summary>
	/// Only grows, because CalculateBounds takes the maximum with the new top row, so the window
	/// never scrolls back.
	/// </summary>
	internal int minVisibleRow;
	internal int maxVisibleRow;
	private int followRow;

	#endregion

	/// <summary>
	/// One queue per column of items that AddNewCandy emits before any regular generation.
	/// </summary>
	private List<ItemCount>[] scheduledGenerator;
	private int usedBoosters;
	private bool rocketReady;
	/// <summary>
	/// Rocket coroutines in flight; WinCoroutine waits for zero, ShowHint skips hints while it is
	/// positive, and UnCastBooster keeps the preview while it is positive.
	/// </summary>
	private int rocketLaunched;
	private int rocketRow;

	private void Awake()
	{
		GlobalSetup.CheckProjectSettings();

		score = 0;
		moves = 0;
		totalNoOfJellies = 0;
		totalNoOfChocolate = 0;
		totalNoOfMovingJellies = 0;

		The.gameLogic = this;
		PrefabLibrary.Add(prefabConfig);

		Music.Play(MusicTrackKind.InGame, false);

		LevelConfig nextLevel;
		// Campaign, editor and random server levels use the level chosen beforehand; any other
		// kind plays DevLevel with seed zero, empty integration callbacks and a default save.
		if (The.gameKind == GameKind.Campaign || The.gameKind == GameKind.Editor || The.gameKind == GameKind.RandomServerLevel)
		{
			nextLevel = The.nextLevel;
			Debug.Log("Loaded level " + nextLevel.Campaign + " " + nextLevel.Index);
		}
		else
		{
			dev = true;
			nextLevel = DevLevel;

			UnityEngine.Random.seed = 0;

			IntegrationCallbacks.OnProgressReady = () => { };
			IntegrationCallbacks.OnLoginFailed = s => { };
			IntegrationCallbacks.OnConnectionFailed = (s) => { };
			IntegrationCallbacks.OnLoadFromBackup = () => { };
			IntegrationCallbacks.OnFriendsReceived = () => { };
			IntegrationCallbacks.OnPaymentSystemInit = () => { };

			The.progress = Progress.CreateDefaultSave();
		}

		Integration.Init();

		GlobalLogic.ClearTempBoosters();

		originalCandiesHolderPosition = CandiesHolder.transform.localPosition;

		// Works on an instantiated copy of the level object rather than on the prefab itself.
		GameObject go = Object.Instantiate(nextLevel.gameObject) as GameObject;
		The.level = go.GetComponent<LevelConfig>();
		The.level.Check();

		Debug.Log(The.level);

		// Limits go through dynamic difficulty; bot runs multiply both by 100 so they rarely run
		// out.
		MoveLimit = GlobalLogic.GetLimitUsingDynamicDifficulty(The.level, The.level.MoveLimit);
		TimeLimit = GlobalLogic.GetLimitUsingDynamicDifficulty(The.level, The.level.TimeLimit);

		if (GlobalSetup.bot)
		{
			MoveLimit *= 100;
			TimeLimit *= 100;
		}

		TargetCandies = new List<ItemCount>(The.level.TargetCandies);

		BoosterButton.UpdateAllButtons();
	}

	private void Start()
	{
		ZenmerexHelper.SendAppScreenHit("level_" + The.level.Campaign + "_" + The.level.Index, string.Empty);

		// Non-premium accounts spend one life when the level starts.
		if (!Wealth.IsPremiumAccount())
		{
			Wealth.Consume(WealthType.LIVES, 1, TransactionType.SpendLife);
		}

		ResetScoreMult();
		GameGuiJelly.instance.SetWinCondition(The.level.WinCondition);

		cells = new Cell[The.level.numberOfRows, The.level.numberOfColumns];

		for (int x = 0; x < The.level.numberOfColumns; x++)
		{
			for (int y = 0; y < The.level.numberOfRows; y++)
			{
				cells[y, x] = new Cell(x, y);
			}
		}

		// For each column, walks down from row 0: an unavailable but passable cell is skipped, an
		// unavailable impassable cell ends the search with no generator, and the first available
		// cell becomes the generator. Example: row 0 passable but unavailable, row 1 available, so
		// row 1 spawns candies for that column.
		for (int x = 0; x < The.level.numberOfColumns; x++)
		{
			for (int y = 0; y < The.level.numberOfRows; y++)
			{
				Cell cell = cells[y, x];
				if (!cell.cellConfig.isAvalable)
				{
					if (cell.cellConfig.isPassable)
					{
						continue;
					}

					break;
				}

				cell.IsGenerator = true;
				break;
			}
		}

		// Neighbours are linked only after every cell of the grid exists.
		foreach (Cell cell in cells)
		{
			cell.FillNeighbours();
		}

		FillCandies();

		scheduledGenerator = new List<ItemCount>[The.level.numberOfColumns];
		for (int i = 0; i < The.level.numberOfColumns; i++)
		{
			scheduledGenerator[i] = new List<ItemCount>();
		}

		// A negative target count means the count on the board, so it becomes the number of
		// matching candies placed by FillCandies.
		foreach (ItemCount targetCandy in TargetCandies)
		{
			if (targetCandy.Count < 0)
			{
				targetCandy.Count = GetCandyCount(targetCandy);
			}
		}

		#region Shift

		// This block and the Lock below hold the board until StartGame releases one of each.
		BlockInput();

		// shall never ever happen, but suddenly happens.
		if (The.level.WinCondition == WinCondition.None) { Debug.LogError("No win condition"); };

		#endregion

		Lock();


		// Bounds must exist before the holder, borders and floor are placed from minVisibleRow and
		// maxVisibleRow.
		CalculateBounds();

		CandiesHolder.transform.localPosition = new Vector3(0, followRow, 0);

		Vector3 topOfPlayingField = Cell.GetTargetPosition(0, maxVisibleRow);
		Vector3 bottomOfPlayingField = Cell.GetTargetPosition(0, minVisibleRow);

		// Borders sit a quarter unit in from the window edges and are converted to rows by
		// dividing by Cell.height.
		BottomBorder.transform.localPosition = (new Vector2(0, (topOfPlayingField.y - 0.25f) / Cell.height));
		TopBorder.transform.localPosition = (new Vector2(0, (bottomOfPlayingField.y + 0.25f) / Cell.height));

		BottomBorder.transform.parent = Board.transform;
		TopBorder.transform.parent = Board.transform;

		BottomFloor.transform.localPosition = new Vector2(0, Cell.GetTargetPosition(0, The.level.numberOfRows - 1).y);

		// Tall boards start with the holder at GetMaxPossibleTopRow() + 6, so the first ShiftLevel
		// scrolls it to followRow; e.g. 15 rows start at 12. Boards that fit in the window hide
		// borders and floor.
		if (The.level.numberOfRows > MaxVerticalVisibleRows)
		{
			CandiesHolder.transform.localPosition = new Vector3(0, GetMaxPossibleTopRow() + 4 + 2, 0);
		}
		else
		{
			BottomBorder.gameObject.SetActive(false);
			TopBorder.gameObject.SetActive(false);
			BottomFloor.gameObject.SetActive(false);
		}

		#region
		SyncRocketStars();
		#endregion

		// Corner decorations go where the predicate reports available cells, offset half a unit
		// left and up from the cell position.
		GamePrefabs.instance.corners.FillCorners(The.level.numberOfColumns, The.level.numberOfRows,
			(x, y) =>
			{
				var cell = GetCell(x, y);
				return cell != null && cell.cellConfig.isAvalable;
			},
			(x, y, prefab) => AddChild(prefab, Cell.GetTargetPosition(x, y) + new Vector3(-0.5f, 0.5f)));

		// Dev and editor runs start at once; other runs show the mission popup after a delay,
		// which calls StartGame.
		if (dev || The.gameKind == GameKind.Editor)
		{
			StartGame();
		}
		else
		{
			UIUtils.SetTimeout(() =>
			{
				MissionPopup.ShowPopup(The.level, StartGame);
			}, 1000);
		}
	}

	/// <summary>
	/// First row of the last full window; 12 rows give 3, and boards shorter than 9 rows give a
	/// negative value.
	/// </summary>
	private static int GetMaxPossibleTopRow()
	{
		return The.level.numberOfRows - MaxVerticalVisibleRows;
	}

	/// <summary>
	/// Counts board candies whose Fit accepts the target item.
	/// </summary>
	private int GetCandyCount(ItemCount itemCount)
	{
		int count = 0;
		foreach (Cell cell in cells)
		{
			if (cell.candy != null && cell.candy.Fit(itemCount))
			{
				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// Releases the Lock and BlockInput taken in Start, zeroes the clock and runs the first scroll
	/// to followRow.
	/// </summary>
	private void StartGame()
	{
		Unlock();
		gameStarted = true;

		passedTime = 0f;

		UnblockInput();

		GameGuiJelly.instance.Sync();

		SoundUtils.PlaySound(SoundFxManager.instance.StartGame);

		StartCoroutine(ShiftLevel());
	}

	private void ResetScoreMult()
	{
		ScoreMult = 1;
	}

	/// <summary>
	/// Each fillable cell gets its configured start item; a start colour of None passes null so no
	/// fixed colour is requested.
	/// </summary>
	private void FillCandies()
	{
		foreach (Cell cell in cells)
		{
			if (cell.CanFill())
			{
				ColorKind? startColor = null;
				if (cell.cellConfig.startColor != ColorKind.None)
				{
					startColor = cell.cellConfig.startColor;
				}

				// A failing cell is logged and skipped so the rest of the board still fills.
				try
				{
					cell.FillCandy(null, cell.cellConfig.startItem, startColor, true, cell.cellConfig);
				}
				catch (Exception e)
				{
					Debug.LogError(e);
				}
			}
		}

		ResetHintTimer();
	}

	/// <summary>
	/// Nested counter; while above zero the level clock in Update does not advance.
	/// </summary>
	void LockTimer()
	{
		timerLock++;
	}

	void UnlockTimer()
	{
		timerLock--;
	}

	bool IsTimerLocked()
	{
		return timerLock > 0;
	}

	public Cell GetCell(int x, int y)
	{
		if (x < 0 || x >= The.level.numberOfColumns || y < 0 || y >= The.level.numberOfRows)
		{
			return null;
		}
		return cells[y, x];
	}

	/// <summary>
	/// Finishes the neighbour effects of the last move, stops any pending multiplier reset, marks
	/// AfterMove as due, counts the move and tells every candy; RocketCoroutine also calls it, so
	/// each rocket counts as one move.
	/// </summary>
	public void MakeMove()
	{
		KillNeighbours();
		CancelInvoke("ResetScoreMult");

		afterMoveCalled = false;
		CancelHint();

		moves++;
		ResetHintTimer();

		foreach (Cell cell in cells)
		{
			if (cell.candy != null)
			{
				cell.candy.AfterMove();
			}
		}

		GameGuiJelly.instance.Sync();
	}

	/// <summary>
	/// Stops the hinted chain and then every candy on the board, and replaces the hint list.
	/// </summary>
	public void CancelHint()
	{
		foreach (CandyObject item in hint)
		{
			item.StopAnimating();
		}

		hint = new List<CandyObject>();
		foreach (Cell cell in cells)
		{
			if (cell.candy != null)
			{
				cell.candy.StopAnimating();
			}
		}
	}

	public void ResetHintTimer()
	{
		hintShowed = false;
	}

	/// <summary>
	/// True while the game runs, or at any time while the AI cheat is on.
	/// </summary>
	private bool CanMove()
	{
		return CheatsAi || (gameStarted && !gameEnded);
	}

	/// <summary>
	/// Swaps the cells first and then writes each candy into its new cell, so both back references
	/// stay consistent.
	/// </summary>
	public void SwapCandies(CandyObject a, CandyObject b)
	{
		Cell temp = a.Cell;
		a.Cell = b.Cell;
		b.Cell = temp;

		a.Cell.candy = a;
		b.Cell.candy = b;
	}


	void Update()
	{
		// Bounds and GUI sync run every frame, even before the game starts.
		CalculateBounds();

		if (TotalNoOfJellies != totalNoOfJelliesPrev)
		{
			totalNoOfJelliesPrev = TotalNoOfJellies;
			GameGuiJelly.instance.Sync();
		}

		if (TotalNoOfChocolate != totalNoOfChocolatePrev)
		{
			totalNoOfChocolatePrev = TotalNoOfChocolate;
			GameGuiJelly.instance.Sync();
		}

		PintHelper.CheckHacking();

		if (!gameStarted)
		{
			return;
		}

		// The clock runs only in an active, unpaused-by-popup, settled board; e.g. deltaTime 0.02
		// with timerScale 0.5 adds 0.01 s.
		if (!gameEnded && gameStarted && !IsTimerLocked() && !IngamePopup.PopupsShown() && !IsInputLocked() && IsReady())
		{
			passedTime += Time.deltaTime * timerScale;
		}

		Cheats();

		// Fall runs every frame unless a rocket or the win sequence holds the fall lock.
		if (!IsFallLocked())
		{
			Fall();
		}

		if (!gameEnded && !IsInputLocked() && IsReady() && IsUnlocked())
		{
			// StartCoroutine runs ShiftLevel up to its first yield: if the holder already sits at
			// followRow it releases its locks at once and IsUnlocked stays true; otherwise the
			// locks stay held and the rest waits for a later frame.
			StartCoroutine(ShiftLevel());

			if (IsUnlocked())
			{
				if (!afterMoveCalled)
				{
					afterMoveCalled = true;
					AfterMove();
				}

				if (IsReady())
				{
					CheckHint();
					CheckWin();
					CheckLoseTimeLimit();
					// Bot runs show and play a hint on every ready frame.
					if (GlobalSetup.bot && !IngamePopup.PopupsShown())
					{
						ShowHint();
					}
				}
			}
		}
	}

	/// <summary>
	/// Neighbour effects and burns are applied before the win check; lose, multiplier reset and
	/// hint checks run only if that check did not end the game.
	/// </summary>
	private void AfterMove()
	{
		KillNeighbours();
		CheckBurn();
		CheckWin();

		if (!gameEnded)
		{
			CheckLose();
			ScheduleResetScoreMove();
			CheckHint();
		}
	}

	/// <summary>
	/// Resets ScoreMult to 1 after one second unless MakeMove cancels it first.
	/// </summary>
	private void ScheduleResetScoreMove()
	{
		CancelInvoke("ResetScoreMult");
		Invoke("ResetScoreMult", 1f);
	}

	/// <summary>
	/// Shows one hint per idle period while Chain reports empty; otherwise clears hintShowed so the
	/// hint is tried again later.
	/// </summary>
	private void CheckHint()
	{
		if (!hintShowed)
		{
			if (Chain.IsEmpty())
			{
				hintShowed = true;
				ShowHint();
			}
			else
			{
				ResetHintTimer();
			}
		}
	}

	private void ShowHint()
	{
		CancelHint();
		CheckBurn();
		// A pending targeted booster, a rocket in flight, an unsettled board or an ended game
		// suppress the hint and clear hintShowed so it is retried.
		if (!IsReady() || CustomTouch != null || rocketLaunched > 0 || gameEnded)
		{
			ResetHintTimer();
			return;
		}

		List<List<CandyObject>> hints = CalculateHints();

		// Bot runs holding the refill booster use it before playing any chain.
		if (GlobalSetup.bot && !IsInputLocked() && !IngamePopup.PopupsShown())
		{
			if (GlobalLogic.GetBoosterCount(ScoresSetup.RefillSpell) > 0)
			{
				ProcessAI(ScoresSetup.RefillSpell);
				return;
			}
		}

		if (hints.Count > 0)
		{
			// Developer builds hint the chain with the highest estimated score, other builds a
			// random burnable chain.
			if (GlobalSetup.developer)
			{
				hint = GetBestHint(hints);
			}
			else
			{
				hint = GetRandomHint(hints);
			}
			UpdateHint();
			ProcessAI(hints);
		}
		else
		{
			// With no burnable chain: the refill booster is animated and offered to the AI, else
			// the cross rocket button is animated, else the level is shifted unless it is already
			// won.
			if (GlobalLogic.GetBoosterCount(ScoresSetup.RefillSpell) > 0)
			{
				BoosterButton.AnimateBoosterButton(ScoresSetup.RefillSpell);
				ProcessAI(ScoresSetup.RefillSpell);
			}
			else
			{
				if (GlobalLogic.GetBoosterCount(SpellKind.CrossRocket) > 0)
				{
					BoosterButton.AnimateBoosterButton(SpellKind.CrossRocket);
				}
				else if (!IsWin())
				{
					ForceShiftLevel();
				}
			}
		}
	}

	private void ForceShiftLevel()
	{
		// If the window already reaches the last row, the cross rocket is offered and refusing it
		// loses the level.
		if (maxVisibleRow == The.level.numberOfRows - 1)
		{
			BuySpellPopup.ShowPopup(SpellKind.CrossRocket, true,
				() =>
				{
					// If not bought - lose the level
					if (GlobalLogic.GetBoosterCount(SpellKind.CrossRocket) == 0)
					{
						Lose(LostCondition.NoPossibleMoves);
					}
					else
					{
						ResetHintTimer();
					}
				});
			return;
		}

		// Otherwise every candy in row minVisibleRow is killed; a harvest candy there loses the
		// level at once.
		for (int i = 0; i < The.level.numberOfColumns; i++)
		{
			Cell cell = GetCell(i, minVisibleRow);

			if (cell.candy != null)
			{
				if (cell.candy is HarvestCandy)
				{
					Lose(LostCondition.HarvestDroped);
					return;
				}

				cell.candy.Kill(false);
			}
		}
		ResetHintTimer();
	}

	/// <summary>
	/// Takes the component of each visible candy and keeps those Chain.CanBurnChain accepts.
	/// </summary>
	private List<List<CandyObject>> CalculateHints()
	{
		List<List<CandyObject>> hints = new List<List<CandyObject>>();
		foreach (Cell cell in cells)
		{
			if (cell.candy == null || !cell.IsVisible())
			{
				continue;
			}

			List<CandyObject> chain = Chain.CalculateComponent(cell.candy);

			int count;
			if (Chain.CanBurnChain(chain, cell.candy, out count))
			{
				hints.Add(chain);
			}
		}
		return hints;
	}

	/// <summary>
	/// Needs a non-empty list; Random.Range on ints excludes the upper bound, so every index is
	/// reachable.
	/// </summary>
	static List<CandyObject> GetRandomHint(List<List<CandyObject>> hints)
	{
		return hints[UnityEngine.Random.Range(0, hints.Count)];
	}

	private void UpdateHint()
	{
		foreach (CandyObject item in hint)
		{
			item.StopAnimating();
			item.AnimateIn(2f);
		}
	}

	/// <summary>
	/// GlobalLogic.Cheats runs every frame; the key cheats below only when GlobalSetup.cheats is
	/// set.
	/// </summary>
	private void Cheats()
	{
		GlobalLogic.Cheats();


		if (!GlobalSetup.cheats)
		{
			return;
		}

		// Keypad plus and minus scale time by 1.5 within the clamps; the shift keys switch to 0.1
		// or 10 while held and back to 1 on release, unless time is stopped.
		if (Utils.GetKeyDown(KeyCode.KeypadPlus))
		{
			Utils.SetTimeScale(Mathf.Clamp(Time.timeScale * 1.5f, 0.011f, 99f));
		}
		else if (Utils.GetKeyDown(KeyCode.KeypadMinus))
		{
			Utils.SetTimeScale(Mathf.Clamp(Time.timeScale / 1.5f, 0.01f, 100f));
		}

		if (Input.GetKeyDown(KeyCode.LeftShift) && Math.Abs(Time.timeScale) > 0.0001f)
		{
			Utils.SetTimeScale(0.1f);
		}

		if (Input.GetKeyDown(KeyCode.RightShift) && Math.Abs(Time.timeScale) > 0.0001f)
			Utils.SetTimeScale(10f);

		if (Input.GetKeyUp(KeyCode.LeftShift) || Input.GetKeyUp(KeyCode.RightShift))
		{
			if (Math.Abs(Time.timeScale) > 0.0001f)
			{
				Utils.SetTimeScale(1f);
			}
		}

		// F2 logs the lock counters and every locked candy.
		if (Input.GetKeyDown(KeyCode.F2))
		{
			Debug.Log("Locked count = " + locked);
			Debug.Log("Locked fall = " + lockedFall);
			Debug.Log("inputIsBlocked = " + inputIsBlocked);
			foreach (Cell cell in cells)
			{
				CandyObject candyObject = cell.candy;
				if (candyObject != null)
				{
					if (candyObject.IsLocked())
					{
						Debug.Log("Locked " + candyObject);
					}

					if (candyObject.IsLockedSoft())
					{
						Debug.Log("Locked soft " + candyObject);
					}
				}
			}
		}

		// F11 wins; the flagged F11 variant spends all moves and time; F12 toggles the AI and sets
		// 1,000,000 moves; F8 adds 1000 rubies.
		if (Utils.GetKeyDown(KeyCode.F11))
		{
			Win();
		}

		if (Utils.GetKeyDown(KeyCode.F11, false, false, true))
		{
			moves = MoveLimit;
			passedTime = (int)TimeLimit;
			GameGuiJelly.instance.Sync();
		}

		if (Utils.GetKeyDown(KeyCode.F12))
		{
			CheatsAi = !CheatsAi;
			MoveLimit = 1000000;
		}

		if (Utils.GetKeyDown(KeyCode.F8))
		{
			Wealth.Add(WealthType.RUBIES, 1000, TransactionType.Cheats);
		}
	}

	/// <summary>
	/// Never wins before the start, after the end, with the AI cheat on or once
	/// PintHelper.WasHacked is set; returns whether Win was called.
	/// </summary>
	private bool CheckWin()
	{
		if (!gameStarted || gameEnded || CheatsAi || PintHelper.WasHacked)
		{
			return false;
		}

		bool win = IsWin();

		if (win)
		{
			Win();
		}

		return win;
	}

	/// <summary>
	/// Maps the level's win condition to its check; None never wins and an unknown value throws.
	/// </summary>
	private bool IsWin()
	{
		bool win = false;
		switch (The.level.WinCondition)
		{
			case WinCondition.None:
				break;
			case WinCondition.Scores:
				if (WinByScores())
				{
					win = true;
				}
				break;
			case WinCondition.DestroyTargetItems:
			case WinCondition.CollectTargetItems:
			case WinCondition.ShowTargetItems:
				if (WinByEmptyTargetItems())
				{
					win = true;
				}
				break;
			case WinCondition.DestroyAllMovingJelly:
				if (WinByDestroyAllMovingJelly())
				{
					win = true;
				}
				break;
			case WinCondition.DestroyAllJelly:
				if (WinByDestroyAllJelly())
				{
					win = true;
				}
				break;
			case WinCondition.DestroyAllChocolate:
				if (WinByDestroyAllChocolate())
				{
					win = true;
				}
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		return win;
	}

	/// <summary>
	/// True when no target count is above zero, including an empty target list.
	/// </summary>
	bool WinByEmptyTargetItems()
	{
		foreach (ItemCount item in TargetCandies)
		{
			if (item.Count > 0)
			{
				return false;
			}
		}

		return true;
	}

	bool WinByDestroyAllChocolate()
	{
		return TotalNoOfChocolate <= 0;
	}

	bool WinByDestroyAllJelly()
	{
		return TotalNoOfJellies <= 0;
	}

	bool WinByDestroyAllMovingJelly()
	{
		return TotalNoOfMovingJellies <= 0;
	}

	/// <summary>
	/// With a time limit the score only counts once time runs out; without one, reaching
	/// TargetScore wins at once.
	/// </summary>
	bool WinByScores()
	{
		return (!The.level.IsTimeLimit || IsGameEndedByTimeLimit()) && score >= The.level.TargetScore;
	}

	/// <summary>
	/// Ends the game once; later calls do nothing.
	/// </summary>
	private void Win()
	{
		if (gameEnded)
		{
			return;
		}

		gameEnded = true;

		StartCoroutine(WinCoroutine());
	}

	/// <summary>
	/// Turns the remaining moves into bonus rockets: batches of up to 5 on distinct random columns,
	/// each rocket's MakeMove counting one move, until moves reaches MoveLimit. Example: 7 moves
	/// left give a batch of 5, then a batch of 2.
	/// </summary>
	IEnumerator WinCoroutine()
	{
		BlockInput();

		while (moves < MoveLimit)
		{
			bool[] columns = new bool[The.level.numberOfColumns];
			int count = Mathf.Min(5, MoveLimit - moves);

			LockFall();

			for (int i = 0; i < count; i++)
			{
				int col = 0;
				// Tries up to 100 random columns for an unused one; if all tries hit used columns
				// the last pick is reused.
				for (int t = 0; t < 100; t++)
				{
					col = UnityEngine.Random.Range(0, The.level.numberOfColumns);
					if (!columns[col])
					{
						break;
					}
				}
				columns[col] = true;

				SoundUtils.PlaySound(SoundFxManager.instance.MovesBonus);

				StartCoroutine(RocketCoroutine(col, ScoresSetup.SugarChashMove));
				yield return new WaitForSeconds(0.15f);
			}

			// Waits for the whole batch to land, then lets candies fall and waits for a settled
			// board before the next batch.
			while (rocketLaunched > 0)
			{
				yield return null;
			}

			UnlockFall();

			yield return null;

			while (IsTimerLocked() || !IsReady())
			{
				yield return null;
			}
		}

		yield return new WaitForSeconds(1f);

		LevelComplete();
	}

	private void LevelComplete()
	{
		// Only campaign levels record progress and rewards; first-time completion is read before
		// SetLevelCompleted stores it.
		if (The.gameKind == GameKind.Campaign)
		{
			bool firstTime = false;
			if (The.progress != null)
			{
				if (!ProgressLogic.IsLevelCompleted(The.level))
				{
					firstTime = true;
				}

				ProgressLogic.SetLevelCompleted(The.level.Campaign, The.level.Index, score);
				int stars = ProgressLogic.GetStars(The.level);
				LevelStat.CollectLevelStat(score, stars, string.Empty, true, !firstTime, usedBoosters);
			}

			GlobalLogic.ApplyReward(The.level, firstTime);
		}

		SoundUtils.PlaySound(SoundFxManager.instance.WinGame);

		WinLevelPopup.ShowPopup(ScenesLogic.QuitGame);
	}

	/// <summary>
	/// Up to 1000 rounds: burns the first candy that can explode, waits for the board to settle,
	/// and stops after a round that finds none.
	/// </summary>
	private IEnumerator WaitForCrash()
	{
		for (int t = 0; t < 1000; t++)
		{
			bool any = false;
			foreach (Cell cell in The.gameLogic.cells)
			{
				CandyObject candyObject = cell.candy;
				if (candyObject != null)
				{
					if (candyObject.CanExplode())
					{
						candyObject.BurnCoroutine(true, BurnKind.Direct);
						any = true;
						break;
					}
				}
			}

			while (!IsReady())
			{
				yield return null;
			}

			if (!any)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Starts the lose check once a move or time limit is reached.
	/// </summary>
	private void CheckLose()
	{
		if (!gameStarted || gameEnded || CheatsAi)
		{
			return;
		}

		if (IsGameEnded())
		{
			StartCoroutine(CheckLoseCoroutine());
		}
	}

	private bool CanPossiblyFallDown()
	{
		foreach (Cell cell in cells)
		{
			if (cell.candy != null)
			{
				if (cell.candy.CanPossiblyFallDown())
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Only one instance runs, guarded by checkLoseStarted. While a limit is reached it waits for
	/// falling candies and the one-second lose timer, then lets a win stand or offers more moves or
	/// time through PreLose and MayLose. Raising the limit ends the loop and releases input.
	/// </summary>
	private IEnumerator CheckLoseCoroutine()
	{
		if (checkLoseStarted)
		{
			yield break;
		}

		checkLoseStarted = true;
		Debug.Log("CheckLoseCoroutine");

		// BlockInput also restarts checkLoseTimer, so the one-second wait counts from here.
		BlockInput();

		while (IsGameEnded())
		{
			if (CanPossiblyFallDown())
			{
				yield return null;
				continue;
			}

			if (checkLoseTimer.IsEnded())
			{
				if (IsWin())
				{
					UnblockInput();
					yield break;
				}

				if (IsGameEndedByMoveLimit())
				{
					Debug.Log("IsGameEndedByMoveLimit");
					// Input is released before PreLose, which blocks it again while explosions
					// finish.
					UnblockInput();
					PreLose(() =>
					{
						if (IsGameEndedByMoveLimit())
						{
							// checkLoseStarted stays true until a callback clears it, so no second
							// check starts while the popup is open.
							MayLose(SpellKind.AddMoves,
								() =>
								{
									if (IsGameEndedByMoveLimit())
									{
										Lose(LostCondition.MovesOut);
									}
									else
									{
										checkLoseStarted = false;
									}
								},
								() =>
								{
									checkLoseStarted = false;
								});
						}
						else
						{
							checkLoseStarted = false;
						}
					});
					yield break;
				}

				if (IsGameEndedByTimeLimit())
				{
					UnblockInput();

					Debug.Log("IsGameEndedByTimeLimit");
					PreLose(() =>
					{
						if (IsGameEndedByTimeLimit())
						{
							MayLose(SpellKind.AddTime,
								() =>
								{
									if (IsGameEndedByTimeLimit())
									{
										Lose(LostCondition.TimeOut);
									}
									else
									{
										checkLoseStarted = false;
									}
								},
								() =>
								{
									checkLoseStarted = false;
								});
						}
						else
						{
							checkLoseStarted = false;
						}
					});
					yield break;
				}
			}

			yield return new WaitForSeconds(1f);
		}

		UnblockInput();
		checkLoseStarted = false;

		Debug.Log("CheckLoseCoroutine fiish");
	}

	/// <summary>
	/// Lets pending explosions finish and gives the win check a last chance before calling
	/// onIfNotWin.
	/// </summary>
	private void PreLose(Action onIfNotWin)
	{
		StartCoroutine(PreLoseCoroutine(onIfNotWin));
	}

	private IEnumerator PreLoseCoroutine(Action onIfNotWin)
	{
		BlockInput();
		yield return StartCoroutine(WaitForCrash());
		UnblockInput();
		if (!CheckWin())
		{
			onIfNotWin();
		}
	}

	/// <summary>
	/// Holds Lock while a popup is open. A castable spell is offered by SpellPopup and onClose
	/// decides by whether a limit is still reached; otherwise BuySpellPopup runs and onFinishUse
	/// casts the spell if it became castable. Both callbacks release the lock first.
	/// </summary>
	private void MayLose(SpellKind spell, Action onNotBuyBooster, Action onBuyBooster)
	{
		Lock();

		Action onFinishUse = () =>
		{
			Unlock();

			if (GlobalLogic.CanCastNow(spell))
			{
				CastBooster(spell);

				onBuyBooster();
			}
			else
			{
				onNotBuyBooster();
			}
		};

		Action onClose = () =>
		{
			Debug.LogError("onFinishUse Unlock on MayLose");
			Unlock();
			if (IsGameEnded())
			{
				onNotBuyBooster();
			}
			else
			{
				onBuyBooster();
			}
		};

		if (GlobalLogic.CanCastNow(spell))
		{
			SpellPopup.ShowPopup(spell, onClose, false, false);
		}
		else
		{
			Debug.Log("BuySpellPopup.ShowPopup");
			BuySpellPopup.ShowPopup(spell, false, onFinishUse);
		}
	}

	private bool IsGameEnded()
	{
		return IsGameEndedByMoveLimit() || IsGameEndedByTimeLimit();
	}

	private void CheckLoseTimeLimit()
	{
		if (!gameStarted || gameEnded || CheatsAi)
		{
			return;
		}

		if (IsGameEndedByTimeLimit())
		{
			StartCoroutine(CheckLoseCoroutine());
		}
	}

	/// <summary>
	/// Applies only to levels with a move limit; e.g. MoveLimit 20 and moves 20 give true.
	/// </summary>
	private bool IsGameEndedByMoveLimit()
	{
		return The.level.IsMoveLimit && moves >= MoveLimit;
	}

	private bool IsGameEndedByTimeLimit()
	{
		return The.level.IsTimeLimit && passedTime >= TimeLimit;
	}

	/// <summary>
	/// Ends the game once; without a close action the popup quits the game.
	/// </summary>
	public void Lose(LostCondition lostCondition, Action closeButtonAction = null)
	{
		if (gameEnded)
		{
			return;
		}

		if (closeButtonAction == null)
		{
			closeButtonAction = ScenesLogic.QuitGame;
		}

		gameEnded = true;
		GlobalLogic.UpdateTimesFailed();

		SoundUtils.PlaySound(SoundFxManager.instance.LoseGame);

		LoseLevelPopup.ShowPopup(lostCondition, closeButtonAction);
	}

	/// <summary>
	/// False if any candy is not Ready, can still fall or is locked; an empty board counts as
	/// ready.
	/// </summary>
	public bool IsReady()
	{
		foreach (Cell cell in cells)
		{
			CandyObject candyObject = cell.candy;
			if (candyObject != null)
			{
				if (!candyObject.Ready || candyObject.CanFallDown() || candyObject.IsLocked())
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Also needs the global lock free, but only checks Ready for the candies of that column.
	/// </summary>
	public bool IsReadyColumn(int column)
	{
		if (column < 0 || column >= The.level.numberOfColumns)
		{
			return false;
		}

		if (!IsUnlocked())
		{
			return false;
		}

		for (int i = 0; i < The.level.numberOfRows; i++)
		{
			if (cells[i, column].candy != null && !cells[i, column].candy.Ready)
			{
				return false;
			}
		}

		return true;
	}

	private void CheckBurn()
	{
		foreach (Cell cell in cells)
		{
			if (cell.candy != null)
			{
				cell.candy.CheckBurn();
			}
		}
	}

	private void Fall()
	{
		// Pass 1: each column's first generator cell, searched from row 0, spawns a candy when
		// empty and able to move.
		for (int x = 0; x < The.level.numberOfColumns; x++)
		{
			for (int y = 0; y < The.level.numberOfRows; y++)
			{
				Cell generatorCell = cells[y, x];
				if (generatorCell.IsGenerator)
				{
					if (generatorCell.candy == null && generatorCell.CanMove())
					{
						AddNewCandy(generatorCell);
						SoundFxManager.instance.PlaySpawn();
					}

					break;
				}
			}
		}

		bool[] locked = new bool[The.level.numberOfColumns];

		// Pass 2: from the second-to-last row up to row 0, so lower candies move before those
		// above them; the last row has no cell below and is skipped.
		for (int y = The.level.numberOfRows - 2; y >= 0; y--)
		{
			for (int x = 0; x < The.level.numberOfColumns; x++)
			{
				if (locked[x])
				{
					continue;
				}

				Cell cell = cells[y, x];
				if (cell.candy != null)
				{
					if (cell.candy.CanFallDown())
					{
						if (!cell.candy.IsUnlockedAndReadyOnProgress())
						{
							continue;
						}

						cell.candy.CheckFallDown();
					}
				}
			}
		}
		// Pass 3: per column from the bottom, the first ready candy that can move left but cannot
		// fall either locks the column if busy, or, if every left-movable candy stacked above it
		// is ready, moves that whole stack left. Example: rows 8, 7, 6 movable and row 5 empty
		// move three candies. At most one stack per column per frame.
		for (int x = 0; x < The.level.numberOfColumns; x++)
		{
			for (int y = The.level.numberOfRows - 1; y >= 0; y--)
			{
				if (locked[x])
				{
					continue;
				}

				Cell cell = cells[y, x];
				CandyObject candyObject = cell.candy;
				if (candyObject != null && candyObject.Ready && candyObject.CanMoveLeft(true) && !candyObject.CanFallDown())
				{
					if (!candyObject.IsUnlockedAndReadyOnProgress())
					{
						locked[x] = true;
						continue;
					}

					bool allReady = true;
					for (int yy = y; yy >= 0; yy--)
					{
						CandyObject candy = GetCell(x, yy).candy;
						if (candy != null && candy.CanMoveLeft(false))
						{
							allReady = allReady && candy.IsUnlockedAndReadyOnProgress();
						}
						else
						{
							break;
						}
					}

					if (allReady)
					{
						for (; y >= 0; y--)
						{
							CandyObject candy = GetCell(x, y).candy;
							if (candy != null && candy.CanMoveLeft(false))
							{
								candy.MoveLeft();
							}
							else
							{
								break;
							}
						}

						locked[x] = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Scheduled items come first: the head of the column queue fills the cell, its count drops and
	/// it leaves the queue at zero. Otherwise the generator furthest behind schedule wins: due =
	/// generated / Interval, error = due − Generated. Example: Interval 10, generated 25 gives 2
	/// due; Generated 1 gives error 1, which beats the starting best of 0. Exhausted generators are
	/// skipped.
	/// </summary>
	private void AddNewCandy(Cell cell)
	{
		generated++;

		ItemGeneratorConfig generator = null;
		int bestError = 0;

		List<ItemCount> scheduled = scheduledGenerator[cell.column];
		if (scheduled.Count > 0)
		{
			ItemCount itemCount = scheduled[0];
			cell.FillCandy(itemCount.fromCell != null ? itemCount.fromCell.row : -1, itemCount.ItemKind,
				itemCount.Color, true, null);
			itemCount.Count--;

			if (itemCount.Count <= 0)
			{
				scheduled.RemoveAt(0);
			}

			return;
		}

		if (!gameEnded)
		{
			foreach (ItemGeneratorConfig itemGenerator in The.level.ItemGenerator)
			{
				if (itemGenerator.Generated == itemGenerator.Count)
				{
					continue;
				}

				int scheduledGenerated = generated / itemGenerator.Interval;
				int error = scheduledGenerated - itemGenerator.Generated;
				if (error > bestError)
				{
					bestError = error;
					generator = itemGenerator;
				}
			}
		}

		if (generator != null)
		{
			cell.FillCandy(-1, generator.ItemKind, generator.ColorKind, true, null);
			generator.Generated++;
		}
		else if (The.level.generateNormalCandies)
		{
			cell.FillCandy(-1, ItemKind.Normal, ColorKind.Random, true, null);
		}
	}

	/// <summary>
	/// Parents the new object to CandiesHolder with unit scale; a null prefab is logged and yields
	/// null.
	/// </summary>
	public GameObject AddChild(GameObject prefab, Vector3 localPosition)
	{
		if (prefab == null)
		{
			Debug.LogError("Adding child failed! Prefab is null!");
			return null;
		}

		GameObject go = Object.Instantiate(prefab) as GameObject;
		go.transform.parent = CandiesHolder;
		go.transform.localPosition = localPosition;
		go.transform.localScale = Vector3.one;
		return go;
	}

	/// <summary>
	/// Int Random.Range excludes the maximum, so the result is 1 to numberOfColours; e.g. 4 colours
	/// give 1 to 4 and never 0.
	/// </summary>
	public ColorKind GetRandomColor()
	{
		return (ColorKind)UnityEngine.Random.Range(1, The.level.numberOfColours + 1);
	}

	/// <summary>
	/// Yields 1 to harvest.Length − 1.
	/// </summary>
	public ColorKind GetRandomHarvestColor()
	{
		return (ColorKind)UnityEngine.Random.Range(1, GamePrefabs.instance.harvest.Length);
	}

	/// <summary>
	/// Queues in-board neighbours for KillNeighbours rather than notifying them at once.
	/// </summary>
	public void OnNeighbourKilled4(int column, int row)
	{
		foreach (XY item in Neighbours4)
		{
			Cell cell = GetCell(column + item.x, row + item.y);
			if (cell != null)
			{
				killedNeighbours.Add(cell);
			}
		}
	}

	public void OnNeighbourKilled8(int column, int row)
	{
		foreach (XY item in Neighbours8)
		{
			Cell cell = GetCell(column + item.x, row + item.y);
			if (cell != null)
			{
				killedNeighbours.Add(cell);
			}
		}
	}

	public void AddScoreNoMult(int scores, GameObject context, ColorKind colorKind)
	{
		AddScoreNoMult(scores, context.transform.position, colorKind);
	}

	/// <summary>
	/// Zero scores are ignored, so no zero floating text appears.
	/// </summary>
	public void AddScoreNoMult(int scores, Vector3 position, ColorKind colorKind)
	{
		if (scores != 0)
		{
			score += scores;
			GameGuiJelly.instance.Sync();
			GuiBase.SpawnColoredText(position, scores, (int)colorKind, 1);
		}
	}

	/// <summary>
	/// Within one frame the previous increase is undone first, so all scores in a frame share one
	/// multiplier and only the first plays a sound. Example: ScoreMult 1, two scores of 10 in one
	/// frame give 10 each and leave 2; one more next frame gives 20 and leaves 3. Capped at 7.
	/// </summary>
	public void AddScore(int scores, GameObject context, ColorKind colorKind)
	{
		if (lastScoreMultIncreaseFrame == Time.frameCount)
		{
			ScoreMult--;
		}
		else
		{
			SoundFxManager.instance.PlayLineBurn(ScoreMult - 1);
		}
		AddScoreNoMult(scores * ScoreMult, context, colorKind);

		lastScoreMultIncreaseFrame = Time.frameCount;
		ScoreMult++;

		if (ScoreMult > 7)
		{
			ScoreMult = 7;
		}
	}

	/// <summary>
	/// A destroyed hinted candy cancels the hint so it is recalculated.
	/// </summary>
	public void OnDestroyCandy(CandyObject candy)
	{
		AddRocketStars(1, candy);

		if (hint.Contains(candy))
		{
			CancelHint();
			ResetHintTimer();
		}

		if (The.level.WinCondition == WinCondition.DestroyTargetItems)
		{
			foreach (ItemCount item in TargetCandies)
			{
				if (candy.Fit(item))
				{
					item.Decrease();
					UpdateGoal();
				}
			}
		}

		CheckShowTargetItemOnDestroy(candy);
	}

	/// <summary>
	/// For ShowTargetItems a count falls when a matching candy is created and rises again when one
	/// is destroyed.
	/// </summary>
	public void CheckShowTargetItemOnDestroy(CandyObject candy)
	{
		if (The.level.WinCondition == WinCondition.ShowTargetItems)
		{
			foreach (ItemCount item in TargetCandies)
			{
				if (candy.Fit(item))
				{
					item.Count++;
					UpdateGoal();
				}
			}
		}
	}

	public void OnCreateCandy(CandyObject candy)
	{
		CheckShowTargetItemsOnCreate(candy);
	}

	public void CheckShowTargetItemsOnCreate(CandyObject candy)
	{
		if (The.level.WinCondition == WinCondition.ShowTargetItems)
		{
			foreach (ItemCount item in TargetCandies)
			{
				if (candy.Fit(item))
				{
					item.Decrease();
					Debug.Log("Left " + item);
					UpdateGoal();
				}
			}
		}
	}

	private void UpdateGoal()
	{
		GameGuiJelly.instance.Sync();
	}

	public Cell GetDownCell(int column, int row)
	{
		Cell currentCell = GetCell(column, row);
		if (currentCell == null)
		{
			return null;
		}
		return currentCell.Down;
	}

	/// <summary>
	/// A candy fitting several targets lowers each of them.
	/// </summary>
	public void OnHarvestCollected(CandyObject candy)
	{
		if (The.level.WinCondition == WinCondition.CollectTargetItems)
		{
			foreach (ItemCount item in TargetCandies)
			{
				if (candy.Fit(item))
				{
					item.Count--;

					UpdateGoal();

					SoundUtils.PlaySound(SoundFxManager.instance.HarvestCollected);
				}
			}
		}
	}

	public bool IsSpellAvailable(SpellKind spell)
	{
		return true;
	}

	#region Boosters

	public void BoosterTimeFreeze()
	{
		timerScale = 0.5f;
	}

	/// <summary>
	/// Raising a limit makes IsGameEnded false again, which lets a running CheckLoseCoroutine
	/// finish.
	/// </summary>
	public void BoosterAddTime(int seconds)
	{
		TimeLimit += seconds;

		Debug.Log("Now time: " + TimeLimit);

		GameGuiJelly.instance.Sync();
	}

	public void BoosterAddMoves(int movesToAdd)
	{
		MoveLimit += movesToAdd;

		Debug.Log("Now moves: " + MoveLimit);

		GameGuiJelly.instance.Sync();
	}

	/// <summary>
	/// Stores the radius and arms KillerCallback for the next tap.
	/// </summary>
	public void BoosterKillerCandy(int radius)
	{
		killerRadius = radius;

		SetCustomTouchCallback(KillerCallback, SpellKind.Killer);
	}

	/// <summary>
	/// A null callback with the default SpellKind.None clears the armed booster and deselects its
	/// button.
	/// </summary>
	private void SetCustomTouchCallback(Func<Cell, bool> customTouchCallback, SpellKind newSpellKind = SpellKind.None)
	{
		// New spell kind & old spell are different spells. That means we have to deselect button of current spell. 
		if (customTouchSpell != newSpellKind)
		{
			BoosterButton.SetBoosterState(customTouchSpell, false);
		}

		customTouchSpell = newSpellKind;
		CustomTouch = customTouchCallback;
	}

	/// <summary>
	/// Taps on hidden cells return false; a visible tap is consumed, but the booster is spent and
	/// disarmed only if something was activated.
	/// </summary>
	bool KillerCallback(Cell cell)
	{
		if (!cell.IsVisible())
		{
			return false;
		}

		if (ActivateKiller(cell))
		{
			KillNeighbours();

			OnBoosterUsed(SpellKind.Killer);

			SetCustomTouchCallback(null);
		}

		return true;
	}

	/// <summary>
	/// Covers a square of side 2 × radius − 1 around the cell: radius 1 is the cell alone, radius 2
	/// a 3 × 3 block. The call comes before the || so every cell is activated.
	/// </summary>
	bool ActivateKiller(Cell cell)
	{
		bool neighbour = false;

		for (int dx = -killerRadius + 1; dx <= killerRadius - 1; dx++)
		{
			for (int dy = -killerRadius + 1; dy <= killerRadius - 1; dy++)
			{
				Cell gCell = GetCell(cell.column + dx, cell.row + dy);
				if (gCell != null)
				{
					neighbour = gCell.ActivateKiller() || neighbour;
				}
			}
		}

		return neighbour;
	}
	#endregion

	/// <summary>
	/// Every Lock needs a matching Unlock; the board logic waits while the count is above zero.
	/// </summary>
	public void Lock()
	{
		locked++;
	}

	public void Unlock()
	{
		locked--;
	}

	public bool IsUnlocked()
	{
		return locked == 0;
	}

	public void BlockInput()
	{
		inputIsBlocked++;
		ResetLoseTimer();
	}

	public void ResetLoseTimer()
	{
		checkLoseTimer = new Timer(1f);
	}

	/// <summary>
	/// The lose timer restarts only while input stays blocked.
	/// </summary>
	public void UnblockInput()
	{
		inputIsBlocked--;
		if (inputIsBlocked > 0)
		{
			ResetLoseTimer();
		}
	}

	/// <summary>
	/// Also locked while the board is not ready.
	/// </summary>
	public bool IsInputLocked()
	{
		return inputIsBlocked > 0 || !IsReady();
	}

	public void LockFall()
	{
		lockedFall++;
	}

	public void UnlockFall()
	{
		lockedFall--;
	}

	private bool IsFallLocked()
	{
		return lockedFall > 0;
	}

	/// <summary>
	/// Sprite names are the enum names, except Normal which maps to "Block"; unknown kinds log and
	/// return an empty name.
	/// </summary>
	public static string GetSpriteCell(CellKind startItem, ColorKind startColor = ColorKind.None)
	{
		switch (startItem)
		{
			case CellKind.Normal:
				return "Block";
			case CellKind.Jelly:
			case CellKind.Jelly2:
			case CellKind.Jelly3:
			case CellKind.Jelly4:
			case CellKind.Chocolate:
			case CellKind.MovingJelly:
				return startItem.ToString();
			default:
				Debug.LogError("Unknown start item:" + startItem);
				return string.Empty;
		}
	}

	/// <summary>
	/// Coloured kinds append the colour's enum name to the item name; None gives an empty name.
	/// </summary>
	public static string GetSprite(ItemKind startItem, ColorKind startColor = 0)
	{
		switch (startItem)
		{
			case ItemKind.None:
				return string.Empty;
			case ItemKind.EmptyCage:
			case ItemKind.Obstacle:
				return startItem.ToString();
			case ItemKind.Bomb:
			case ItemKind.Normal:
			case ItemKind.Harvest:
				return startItem + startColor.ToString();
			default:
				Debug.LogError("Unknown start item:" + startItem);
				return string.Empty;
		}
	}

	/// <summary>
	/// Friend's stored score for the level's campaign and index, or 0 when any part of the chain is
	/// missing.
	/// </summary>
	public int GetScore(FriendInfo thisFriendInfo, LevelConfig levelConfig)
	{
		if (levelConfig == null)
		{
			return 0;
		}

		Campaign campaign = levelConfig.Campaign;
		int level = levelConfig.Index;

		if (thisFriendInfo.friendInfoResponse == null)
		{
			return 0;
		}

		if (thisFriendInfo.friendInfoResponse.campaigns == null)
		{
			return 0;
		}

		if (thisFriendInfo.friendInfoResponse.campaigns.levels == null)
		{
			return 0;
		}

		if (!thisFriendInfo.friendInfoResponse.campaigns.levels.ContainsKey(campaign))
		{
			return 0;
		}

		if (thisFriendInfo.friendInfoResponse.campaigns.levels[campaign].levelScores == null)
		{
			return 0;
		}

		if (!thisFriendInfo.friendInfoResponse.campaigns.levels[campaign].levelScores.ContainsKey(level))
		{
			return 0;
		}

		return thisFriendInfo.friendInfoResponse.campaigns.levels[campaign].levelScores[level];
	}

	/// <summary>
	/// Holds timer, lock and input while moving the holder toward followRow at 3 plus half the
	/// remaining rows per second; e.g. 4 rows away gives speed 5. All three are released on
	/// arrival.
	/// </summary>
	private IEnumerator ShiftLevel()
	{
		LockTimer();
		Lock();
		BlockInput();
		while (true)
		{
			float needShiftRows = followRow;
			float currentShift = CandiesHolder.transform.localPosition.y / Cell.height - originalCandiesHolderPosition.y;
			if (Math.Abs(needShiftRows - currentShift) > 0.0001f)
			{
				float levelShiftSpeed = 3f + Mathf.Abs(needShiftRows - currentShift) / 2f;
				CandiesHolder.transform.localPosition = Vector3.MoveTowards(CandiesHolder.transform.localPosition,
					originalCandiesHolderPosition + new Vector3(0, needShiftRows * Cell.height),
					Time.deltaTime * levelShiftSpeed);
			}
			else
			{
				Unlock();
				UnblockInput();
				UnlockTimer();
				break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Returns the first row from minVisibleRow down holding a movable candy, clamped to
	/// 0..GetMaxPossibleTopRow(); with none it returns the last window start minus 8. Small boards
	/// get a negative value here, which the Max in CalculateBounds keeps at 0.
	/// </summary>
	private int GetTopRow()
	{
		int topRow = 0;
		int maxPossible = GetMaxPossibleTopRow();

		for (int row = minVisibleRow; row < The.level.numberOfRows; row++)
		{
			for (int i = 0; i < The.level.numberOfColumns; i++)
			{
				Cell cell = GetCell(i, row);
				if (cell.candy != null)
				{
					if (cell.candy.CanMove())
					{
						return Mathf.Clamp(row, topRow, maxPossible);
					}
				}
			}
		}

		return maxPossible - MaxVerticalVisibleRows + 1;
	}

	/// <summary>
	/// Example: 20 rows and top row 5 give min 5, max 13 and followRow 9; a 7-row board keeps 0, 6
	/// and 3.
	/// </summary>
	private void CalculateBounds()
	{
		minVisibleRow = Mathf.Max(minVisibleRow, GetTopRow());
		maxVisibleRow = Mathf.Min(minVisibleRow + MaxVerticalVisibleRows - 1, The.level.numberOfRows - 1);
		followRow = (minVisibleRow + maxVisibleRow) / 2;
	}

	#region hints

	private int GetComboScore(List<CandyObject> chain)
	{
		int score = 0;
		foreach (CandyObject candy in chain)
		{
			score += candy.GetObjectEstimatedScore();
		}
		return score;
	}

	/// <summary>
	/// Keeps the first chain with the strictly highest score; an empty list gives null.
	/// </summary>
	private List<CandyObject> GetBestHint(List<List<CandyObject>> hints)
	{
		int bestHintScore = Int32.MinValue;
		List<CandyObject> bestHint = null;

		foreach (List<CandyObject> chain in hints)
		{
			int comboScore = GetComboScore(chain);

			if (comboScore > bestHintScore)
			{
				bestHintScore = comboScore;
				bestHint = chain;
			}
		}
		return bestHint;
	}

	/// <summary>
	/// Plays the best chain when the AI cheat is on or a bot has free input; time-limited levels
	/// charge 2 s per AI move.
	/// </summary>
	private void ProcessAI(List<List<CandyObject>> hints)
	{
		if (CheatsAi ||
			GlobalSetup.bot &&
			!IsInputLocked() &&
			!IngamePopup.PopupsShown())
		{
			List<CandyObject> bestHint = GetBestHint(hints);
			if (bestHint != null)
			{
				Chain.chain = bestHint;
				Chain.CheckAndBurn(bestHint[0]);

				if (The.level.IsTimeLimit)
				{
					passedTime += 2f;
				}
			}
		}
	}

	/// <summary>
	/// Rocket candidates are columns whose candies have a positive estimated score; one is picked
	/// at random. Other spells do nothing here.
	/// </summary>
	private void ProcessAI(SpellKind spell)
	{
		if (CheatsAi ||
			GlobalSetup.bot &&
			!IsInputLocked() &&
			!IngamePopup.PopupsShown() &&
			GlobalLogic.GetBoosterCount(spell) > 0)
		{
			switch (spell)
			{
				case SpellKind.Rocket:
					List<int> candidateColumns = new List<int>();

					for (int column = 0; column < The.level.numberOfColumns; column++)
					{
						List<CandyObject> chain = new List<CandyObject>();

						for (int row = 0; row < The.level.numberOfRows; row++)
						{
							CandyObject candy = GetCandy(column, row);
							if (candy != null)
							{
								chain.Add(candy);
							}
						}

						int comboScore = GetComboScore(chain);
						if (comboScore > 0)
						{
							candidateColumns.Add(column);
						}
					}

					if (candidateColumns.Count > 0)
					{
						LaunchBoosterRocket(candidateColumns[UnityEngine.Random.Range(0, candidateColumns.Count)]);
						if (The.level.IsTimeLimit)
						{
							passedTime += 2f;
						}
					}
					break;
				default:
					break;
			}
		}
	}

	#endregion

	/// <summary>
	/// Scheduled activations run before neighbour notifications, both skipping burned cells; all
	/// three sets are then cleared, so burned marks last until the next call.
	/// </summary>
	private void KillNeighbours()
	{
		foreach (CandyObject scheduledActivation in scheduledActivations)
		{
			if (!burned.Contains(scheduledActivation.Cell))
			{
				scheduledActivation.Activate(1, BurnKind.Splash, 0, 0);
			}
		}

		foreach (Cell killedNeighbour in killedNeighbours)
		{
			if (!burned.Contains(killedNeighbour))
			{
				killedNeighbour.OnNeighbourKilled();
			}
		}

		killedNeighbours.Clear();
		burned.Clear();
		scheduledActivations.Clear();
	}

	public void AddToBurned(Cell cell)
	{
		burned.Add(cell);
	}

	/// <summary>
	/// Column must be within the board; AddNewCandy drains the queue.
	/// </summary>
	public void ScheduleGenerator(int column, ItemCount itemCount)
	{
		scheduledGenerator[column].Add(itemCount);
	}

	/// <summary>
	/// False while a lose check runs, as well as before the start and after the end.
	/// </summary>
	public bool IsGamePlaying()
	{
		return gameStarted && !gameEnded && !checkLoseStarted;
	}

	/// <summary>
	/// The preview is destroyed only when no rocket is flying.
	/// </summary>
	public void UnCastBooster()
	{
		if (rocketLaunched == 0)
		{
			Destroy(selectedRocket);
		}

		SetCustomTouchCallback(null);
	}

	/// <summary>
	/// Returns false while another targeted booster is armed or none are owned, and true otherwise
	/// even when canceled. Instant spells are spent at once, targeted ones select their button and
	/// are spent by their callback, and MeshMaster or Key that find nothing cancel without
	/// spending.
	/// </summary>
	public bool CastBooster(SpellKind spellKind)
	{
		if (CustomTouch != null)
		{
			return false;
		}

		SoundUtils.PlaySound(SoundFxManager.instance.BoosterSelected);

		if (GlobalLogic.GetBoosterCount(spellKind) == 0)
		{
			Debug.LogError("Not casting booster = 0: " + spellKind);
			return false;
		}

		bool canceled = false;
		bool used = false;

		switch (spellKind)
		{
			case SpellKind.AirBalloon:
				SetCustomTouchCallback(BoosterAirBalloonCallback, SpellKind.AirBalloon);
				break;
			case SpellKind.Rocket:
				StartCoroutine(CheckRocketLaunch());
				break;
			case SpellKind.CrossRocket:
				StartCoroutine(CheckCrossRocketLaunch());
				break;
			case SpellKind.Killer:
				BoosterKillerCandy(1);
				break;
			case SpellKind.TimeFreeze:
				BoosterTimeFreeze();
				used = true;
				break;
			case SpellKind.AddMoves:
				BoosterAddMoves(10);
				used = true;
				break;
			case SpellKind.AddTime:
				BoosterAddTime(30);
				used = true;
				break;
			case SpellKind.MeshMaster:
				if (BoosterDestroyAllCages())
				{
					used = true;
				}
				else
				{
					canceled = true;
				}

				break;
			case SpellKind.Key:
				if (BoosterKey())
				{
					used = true;
				}
				else
				{
					canceled = true;
				}
				break;
			default:
				Debug.LogError("Unknown booster " + spellKind);
				break;
		}

		if (!canceled)
		{
			if (used)
			{
				Debug.Log("Booster was used:" + spellKind);
				OnBoosterUsed(spellKind);
			}
			else
			{
				// CustomTouchCallback - will call OnBoosterUsed or OnBoosterCancelled
				Debug.Log("Booster was not used yet:" + spellKind);
				BoosterButton.SetBoosterState(spellKind, true);
			}
		}
		else
		{
			OnBoosterCancelled(spellKind);
		}
		return true;
	}

	/// <summary>
	/// Arms a tap-absorbing callback and shows the preview at column 0 of maxVisibleRow, follows
	/// the pointer's column while pressed and launches on release if the pointer ended over the
	/// board and no popup is open.
	/// </summary>
	private IEnumerator CheckRocketLaunch()
	{
		SetCustomTouchCallback(cell1 => true, SpellKind.Rocket);

		rocketColumn = 0;
		Cell cell = GetCell(rocketColumn, maxVisibleRow);
		selectedRocket = AddChild(GamePrefabs.instance.rocket.gameObject, cell.localPosition);
		rocketReady = false;

		while (!Input.GetMouseButtonDown(0))
		{
			yield return null;
		}

		while (!Input.GetMouseButtonUp(0))
		{
			Vector3 world = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Vector3 localPos = CandiesHolder.transform.InverseTransformPoint(world);
			int newRocketColumn = Cell.GetColumn(localPos);
			Cell newCell = GetCell(newRocketColumn, maxVisibleRow);
			if (newCell != null)
			{
				rocketColumn = newRocketColumn;
				selectedRocket.transform.localPosition = newCell.localPosition;
				rocketReady = true;
			}
			else
			{
				rocketReady = false;
			}

			yield return null;
		}

		if (rocketReady && !IngamePopup.PopupsShown())
		{
			LaunchBoosterRocket(rocketColumn);
		}
		else
		{
			Destroy(selectedRocket);
		}


		SetCustomTouchCallback(null);
	}

	/// <summary>
	/// Like CheckRocketLaunch but follows the row too; the booster is spent here because
	/// CrossRocketCoroutine does not spend it.
	/// </summary>
	private IEnumerator CheckCrossRocketLaunch()
	{
		SetCustomTouchCallback(cell1 => true, SpellKind.CrossRocket);

		rocketColumn = 0;
		Cell cell = GetCell(rocketColumn, maxVisibleRow);
		selectedRocket = AddChild(GamePrefabs.instance.rocket.gameObject, cell.localPosition);
		rocketReady = false;

		while (!Input.GetMouseButtonDown(0))
		{
			yield return null;
		}

		while (!Input.GetMouseButtonUp(0))
		{
			Vector3 world = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Vector3 localPos = CandiesHolder.transform.InverseTransformPoint(world);
			int newRocketColumn = Cell.GetColumn(localPos);
			int newRocketRow = Cell.GetRow(localPos);
			Cell newCell = GetCell(newRocketColumn, newRocketRow);

			if (newCell != null)
			{
				rocketColumn = newRocketColumn;
				rocketRow = newRocketRow;
				selectedRocket.transform.localPosition = newCell.localPosition;
				rocketReady = true;
			}
			else
			{
				rocketReady = false;
			}

			yield return null;
		}

		if (rocketReady && !IngamePopup.PopupsShown())
		{
			StartCoroutine(CrossRocketCoroutine(rocketColumn, rocketRow));
			OnBoosterUsed(SpellKind.CrossRocket);
		}
		else
		{
			Destroy(selectedRocket);
		}


		SetCustomTouchCallback(null);
	}

	/// <summary>
	/// Rocket gets no sound here because RocketCoroutine plays its launch sound. The booster is
	/// deselected, counted for stats, removed from inventory and the star bar refreshed.
	/// </summary>
	void OnBoosterUsed(SpellKind spellKind)
	{
		switch (spellKind)
		{
			case SpellKind.Rocket:
				break;
			case SpellKind.MeshMaster:
				SoundUtils.PlaySound(SoundFxManager.instance.UseBooster1);
				break;
			case SpellKind.AirBalloon:
				SoundUtils.PlaySound(SoundFxManager.instance.UseBooster2);
				break;
			case SpellKind.Killer:
				SoundUtils.PlaySound(SoundFxManager.instance.UseBooster3);
				break;
			case SpellKind.Key:
				SoundUtils.PlaySound(SoundFxManager.instance.UseBooster4);
				break;
			default:
				SoundUtils.PlaySound(SoundFxManager.instance.RocketLaunch);
				break;
		}

		BoosterButton.SetBoosterState(spellKind, false);
		usedBoosters++;
		GlobalLogic.AddBoosterCount(spellKind, -1);

		SyncRocketStars();
	}

	private void OnBoosterCancelled(SpellKind spellKind)
	{
		Debug.Log("Booster was cancelled:" + spellKind);

		SetCustomTouchCallback(null);
	}

	private void LaunchBoosterRocket(int column)
	{
		StartCoroutine(RocketCoroutine(column, 0));
		OnBoosterUsed(SpellKind.Rocket);
	}

	/// <summary>
	/// Holds lock and fall lock, reuses the preview rocket if present and flies from maxVisibleRow
	/// to minVisibleRow at 0.075 s per row, activating each candy. Example: 9 visible rows take 8
	/// steps, about 0.6 s. Ends with score, explosion and MakeMove, which counts the rocket as a
	/// move.
	/// </summary>
	private IEnumerator RocketCoroutine(int column, int addScores)
	{
		rocketLaunched++;

		Lock();
		LockFall();

		SoundUtils.PlaySound(SoundFxManager.instance.RocketLaunch);

		GameObject rocket = selectedRocket ??
							AddChild(GamePrefabs.instance.rocket.gameObject,
							GetCell(column, maxVisibleRow).localPosition);

		selectedRocket = null;

		for (int y = maxVisibleRow; y >= minVisibleRow; y--)
		{
			Cell cell = GetCell(column, y);
			if (cell.candy != null)
			{
				cell.candy.Activate(1, BurnKind.Splash);
			}

			if (y == minVisibleRow)
			{
				break;
			}

			Cell next = GetCell(column, y - 1);

			Timer t = new Timer(0.075f);
			while (!t.IsEnded())
			{
				rocket.transform.localPosition = Vector3.Lerp(cell.localPosition, next.localPosition, t.GetCompletePercent());
				yield return null;
			}
		}

		AddScoreNoMult(addScores, rocket.transform.position, GetRandomColor());

		SoundUtils.PlaySound(SoundFxManager.instance.RocketExplosion);

		// The explosion is detached before the rocket is destroyed, so it plays on and is removed
		// 2 s later.
		GameObject explosion = rocket.GetComponent<Rocket>().explode;
		if (explosion != null)
		{
			explosion.transform.parent = null;
			explosion.SetActive(true);
			Destroy(explosion.gameObject, 2f);
		}

		Destroy(rocket);

		Unlock();
		UnlockFall();
		MakeMove();
		rocketLaunched--;
	}

	/// <summary>
	/// Four rockets rotated 0, 270, 180 and 90 degrees leave the chosen cell; step i activates or
	/// clears the four cells at distance i. Each rocket explodes at the visible row bounds or the
	/// column edges, and Unity's null check for destroyed objects stops moving it. This rocket does
	/// not call MakeMove.
	/// </summary>
	private IEnumerator CrossRocketCoroutine(int column, int row)
	{
		rocketLaunched++;

		Lock();
		LockFall();

		SoundUtils.PlaySound(SoundFxManager.instance.RocketLaunch);

		Vector3 localPosition = GetCell(column, row).localPosition;
		GameObject rocket1 = selectedRocket ?? AddChild(GamePrefabs.instance.rocket.gameObject, localPosition);

		GameObject rocket2 = AddChild(GamePrefabs.instance.rocket.gameObject, localPosition);
		GameObject rocket3 = AddChild(GamePrefabs.instance.rocket.gameObject, localPosition);
		GameObject rocket4 = AddChild(GamePrefabs.instance.rocket.gameObject, localPosition);

		rocket2.transform.localRotation = Quaternion.Euler(0, 0, 270);
		rocket3.transform.localRotation = Quaternion.Euler(0, 0, 180);
		rocket4.transform.localRotation = Quaternion.Euler(0, 0, 90);

		CandyObject candy = GetCandy(column, row);
		if (candy != null)
		{
			candy.Activate(1, BurnKind.Splash);
		}

		// Distance to the farthest edge; e.g. 9 rows, 7 columns, row 2, column 5 give max(2, 5, 7,
		// 2) = 7.
		int limit = Mathf.Max(row, column, The.level.numberOfRows - row, The.level.numberOfColumns - column);
		for (int i = 1; i <= limit; i++)
		{
			ActivateAt(column, row + i);
			ActivateAt(column, row - i);
			ActivateAt(column + i, row);
			ActivateAt(column - i, row);

			Cell cell1 = GetCell(column, row - i);
			Cell cell2 = GetCell(column + i, row);
			Cell cell3 = GetCell(column, row + i);
			Cell cell4 = GetCell(column - i, row);

			if (row - i == minVisibleRow)
			{
				ExplodeRocket(rocket1);
			}

			if (column + i == The.level.numberOfColumns - 1)
			{
				ExplodeRocket(rocket2);
			}

			if (column - i == 0)
			{
				ExplodeRocket(rocket4);
			}

			if (row + i == maxVisibleRow)
			{
				ExplodeRocket(rocket3);
			}

			Cell next1 = GetCell(column, row - i - 1);
			Cell next2 = GetCell(column + i + 1, row);
			Cell next3 = GetCell(column, row + i + 1);
			Cell next4 = GetCell(column - i - 1, row);

			Timer t = new Timer(0.075f);
			while (!t.IsEnded())
			{
				if (rocket1 != null && cell1 != null && next1 != null)
				{
					rocket1.transform.localPosition = Vector3.Lerp(cell1.localPosition, next1.localPosition, t.GetCompletePercent());
				}
				if (rocket2 != null && cell2 != null && next2 != null)
				{
					rocket2.transform.localPosition = Vector3.Lerp(cell2.localPosition, next2.localPosition, t.GetCompletePercent());
				}
				if (rocket3 != null && cell3 != null && next3 != null)
				{
					rocket3.transform.localPosition = Vector3.Lerp(cell3.localPosition, next3.localPosition, t.GetCompletePercent());
				}
				if (rocket4 != null && cell4 != null && next4 != null)
				{
					rocket4.transform.localPosition = Vector3.Lerp(cell4.localPosition, next4.localPosition, t.GetCompletePercent());
				}
				yield return null;
			}
		}

		ExplodeRocket(rocket1);
		ExplodeRocket(rocket2);
		ExplodeRocket(rocket3);
		ExplodeRocket(rocket4);

		Unlock();
		UnlockFall();
		rocketLaunched--;
	}

	/// <summary>
	/// Explosion is detached and outlives the rocket by 2 s; a null or already destroyed rocket is
	/// ignored.
	/// </summary>
	private static void ExplodeRocket(GameObject rocket)
	{
		if (rocket == null)
		{
			return;
		}
		SoundUtils.PlaySound(SoundFxManager.instance.RocketExplosion);

		GameObject explosion = rocket.GetComponent<Rocket>().explode;
		if (explosion != null)
		{
			explosion.transform.parent = null;
			explosion.SetActive(true);
			Destroy(explosion.gameObject, 2f);
		}

		Destroy(rocket);
	}

	/// <summary>
	/// Activates a candy, or clears the content of an empty cell; outside the board nothing
	/// happens.
	/// </summary>
	private void ActivateAt(int column, int row)
	{
		CandyObject candy = GetCandy(column, row);
		if (candy != null)
		{
			candy.Activate(1, BurnKind.Splash);
		}
		else
		{
			Cell cell = GetCell(column, row);
			if (cell != null)
			{
				cell.ClearContent();
			}
		}
	}

	private CandyObject GetCandy(int x, int y)
	{
		Cell cell = GetCell(x, y);
		return cell != null ? cell.candy : null;
	}

	/// <summary>
	/// Counts as used only when at least one lock opened.
	/// </summary>
	private bool BoosterKey()
	{
		if (Key.UnlockAllLocks() > 0)
		{
			Key.UnlockAllKeys();
			return true;
		}

		return false;
	}

	/// <summary>
	/// Only colour candies set off the balloon; other visible taps are consumed and leave the
	/// booster armed.
	/// </summary>
	private bool BoosterAirBalloonCallback(Cell cell)
	{
		if (!cell.IsVisible())
		{
			return false;
		}

		if (cell.candy is BaseColorCandy)
		{
			Balloon.ActivateCandiesWithColor(cell.candy.GetColor());
			SetCustomTouchCallback(null);

			OnBoosterUsed(SpellKind.AirBalloon);
		}

		return true;
	}

	/// <summary>
	/// Used only if a cage was removed from at least one visible candy.
	/// </summary>
	private bool BoosterDestroyAllCages()
	{
		int count = 0;

		foreach (CandyObject candyObject in GetVisibleCandies())
		{
			if (candyObject.RemoveCage())
			{
				count++;
			}
		}

		return count > 0;
	}

	/// <summary>
	/// Activated at the next KillNeighbours unless its cell burned first; the set ignores
	/// duplicates.
	/// </summary>
	public void ScheduleActivation(CandyObject candy)
	{
		scheduledActivations.Add(candy);
	}

	/// <summary>
	/// Rows minVisibleRow to maxVisibleRow inclusive, row by row.
	/// </summary>
	public List<CandyObject> GetVisibleCandies()
	{
		List<CandyObject> list = new List<CandyObject>();
		for (int row = minVisibleRow; row <= maxVisibleRow; row++)
		{
			for (int column = 0; column < The.level.numberOfColumns; column++)
			{
				Cell cell = GetCell(column, row);
				if (cell.candy != null)
				{
					list.Add(cell.candy);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Ignored after the end; while a refill booster is owned the bar stays at zero. The booster is
	/// granted only when the count exceeds the threshold, e.g. on the 31st block for a threshold of
	/// 30. The bar syncs when the star animation ends.
	/// </summary>
	public void AddRocketStars(int blocks, CandyObject candy)
	{
		if (gameEnded)
		{
			return;
		}

		if (GlobalLogic.GetBoosterCount(ScoresSetup.RefillSpell) > 0)
		{
			rocketStars = 0;
			return;
		}

		rocketStars += blocks;
		if (rocketStars > ScoresSetup.StarPerRefillSpell)
		{
			rocketStars = 0;

			SoundUtils.PlaySound(SoundFxManager.instance.BoosterReady);

			GlobalLogic.AddTempBooster(ScoresSetup.RefillSpell, 1);
		}

		GameGuiJelly.AnimateStar(blocks, candy, () =>
		{
			SyncRocketStars();
		});
	}

	public void SyncRocketStars()
	{
		BoosterButton.SetBoosterProgress(ScoresSetup.RefillSpell, (float)rocketStars / ScoresSetup.StarPerRefillSpell);
	}

	/// <summary>
	/// Both do nothing when no instance is registered.
	/// </summary>
	public static void Unpause()
	{
		if (The.gameLogic != null)
		{
			The.gameLogic.Paused = false;
		}
	}

	public static void Pause()
	{
		if (The.gameLogic != null)
		{
			The.gameLogic.Paused = true;
		}
	}

	private void OnGUI()
	{
		GUI.skin = skin;
		ServerLevels.InGameMenu();
	}
}
