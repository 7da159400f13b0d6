/*
 * Tests the level and progress data: JSON round trips of a level and its parts, the level check
 * and name, the English target texts, the tamper check in saved campaign progress, a friend's
 * score lookup, and the editor's section view, prefab lookups and enum and candy helpers. Levels
 * come from Play.Level board text, rows split by newlines and cells by spaces.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class DataTests
{
    [Fact]
    public void LevelJsonReadsBackTheSameAndGetCellUsesTheOffsets()
    {
        var level = Play.Level("Rn Gn*\n## Yb", WinCondition.DestroyTargetItems, moves: 7, time: 30, score: 500,
            targets: new ItemCount { ItemKind = ItemKind.Normal, Color = ColorKind.Green, Count = 3 });
        level.ItemGenerator.Add(new ItemGeneratorConfig { ItemKind = ItemKind.Bomb, ColorKind = ColorKind.Blue, Count = 2, Interval = 5 });
        level.tutorial.Add(new TutorialStep());
        level.ChocolateSpawnDelay = 0.5f;
        level.offsetX = level.offsetY = 1;
        // Offsets, generator, tutorial step and spawn delay are all set before serializing, so
        // each one is part of the text the copy is read from.
        var json = level.Serialize();

        var copy = LevelConfig.Deserialize(json, new GameObject("Level").AddComponent<LevelConfig>());

        // Writing the copy gives the same text, so reading loses and reorders nothing among these
        // fields.
        Assert.Equal(json, copy.Serialize());
        Assert.Equal(level.GetStructureHash(), copy.GetStructureHash());
        // Campaign.Main and generateNormalCandies false are never set here, so they come from
        // Play.Level's defaults and survive the round trip.
        Assert.Equal((Campaign.Main, WinCondition.DestroyTargetItems, 7, 30, 500, 0.5f, false), (copy.Campaign, copy.WinCondition, copy.MoveLimit, copy.TimeLimit, copy.TargetScore, copy.ChocolateSpawnDelay, copy.generateNormalCandies));
        Assert.Equal("Normal Green 3", Assert.Single(copy.TargetCandies).ToString());
        var generator = Assert.Single(copy.ItemGenerator);
        Assert.Equal((ItemKind.Bomb, ColorKind.Blue, 2, 5), (generator.ItemKind, generator.ColorKind, generator.Count, generator.Interval));
        Assert.Single(copy.tutorial);
        // GetCell(column, row) is rows[row + offsetY].cells[column + offsetX]
        Assert.Equal((ItemKind.Bomb, ColorKind.Yellow), (copy.GetCell(0, 0).startItem, copy.GetCell(0, 0).startColor));
        // With both offsets 1, (0, -1) is rows[0].cells[1], the caged Gn* cell.
        Assert.True(copy.GetCell(0, -1).cage);
        // (-1, 0) is rows[1].cells[0], the ## cell, which is not available.
        Assert.False(copy.GetCell(-1, 0).isAvalable);

        copy.GetCell(0, -1).cage = false;
        // Clearing one cage changes the hash, so cage flags are part of what the structure hash
        // covers.
        Assert.NotEqual(level.GetStructureHash(), copy.GetStructureHash());
    }

    [Fact]
    public void CheckNamesALevelWithTooFewRows()
    {
        GlobalSetup.CheckProjectSettings();
        var level = Play.Level("Rn Gn\nBn Yn");
        level.Index = 1;
        level.description = "desc";
        // With Index 1 and a description, the name pads the index to two digits and adds the
        // description in parentheses.
        level.NormalizeName();
        Assert.Equal("Level01 (desc)", level.name);
        // Check returns null for a level with no problem.
        Assert.Null(level.Check());

        level.numberOfRows = 3;
        // Claiming three rows for a two-row board makes Check return a message that starts with
        // the level's name and a colon.
        Assert.StartsWith("Level01 (desc): ", level.Check());
    }

    [Fact]
    public void TargetTextsInEnglish()
    {
        var destroy = Play.Level("Rn R2\nRb Gn", WinCondition.DestroyTargetItems, moves: 5,
            targets: new[] { new ItemCount { ItemKind = ItemKind.Normal, Color = ColorKind.Red, Count = -1 }, new ItemCount { ItemKind = ItemKind.Bomb, Count = 1 } });
        // The red normals' Count of -1 is shown as 2 for this board, while the colourless bomb
        // target shows its own count of 1; each line holds the count, the kind and colour names in
        // brackets, and the item's name.
        const string items = "\n2 [NormalRed] red candies\n1 [BombNone] bomb";
        Assert.Equal("Destroy in 5 moves:" + items, destroy.GetFullTargetText());
        Assert.Equal("Destroy:" + items, destroy.GetShortTargetText());
        // The moves-out text puts the reason in front of the same item list.
        Assert.Equal("Out of moves!\nStill to destroy:" + items, destroy.GetLostTargetText(LostCondition.MovesOut));

        var scores = Play.Level("Rn Gn", WinCondition.Scores, moves: 0, time: 90, score: 800);
        // 90 seconds are spelt out as 1 minute 30 seconds.
        Assert.Equal("Have 800 points at the end of 1 minute 30 seconds.", scores.GetFullTargetText());
        Assert.Equal("Score 800 points", scores.GetShortTargetText());
        Assert.Equal("Out of time!\nYou did not score 800 points.", scores.GetLostTargetText(LostCondition.TimeOut));
    }

    [Fact]
    public void CampaignProgressLoadsBackAndCatchesATamperedValue()
    {
        PintHelper.WasHacked = false;
        var progress = new CampaignProgress { maxUnlockedLevelIndex = 2 };
        progress.levelProgress.Add(1, new LevelProgress(500) { TimesFailed = 2 });
        progress.levelProgress.Add(2, new LevelProgress(300));
        var json = progress.Serialize();
        // The index is not stored as a plain number but as a quoted string of two hex parts split
        // by a colon, the form the regex below expects.
        Assert.DoesNotContain("\"maxUnlockedLevelIndex\":2", json);

        var back = CampaignProgress.Deserialize(json);
        Assert.Equal(2, (int)back.maxUnlockedLevelIndex);
        Assert.Equal((500, 2), (back.levelProgress[1].MaxScores, back.levelProgress[1].TimesFailed));
        Assert.Equal((300, 0), (back.levelProgress[2].MaxScores, back.levelProgress[2].TimesFailed));
        Assert.False(PintHelper.WasHacked);

        // Flips the lowest bit of the hex part after the colon and leaves the first part alone: 1f
        // becomes 1e.
        var tampered = Regex.Replace(json, "(\"maxUnlockedLevelIndex\":\\s*\"[0-9a-f]+:)([0-9a-f]+)",
            m => m.Groups[1].Value + (Convert.ToInt32(m.Groups[2].Value, 16) ^ 1).ToString("x"));
        Assert.NotEqual(json, tampered);
        var error = new StringWriter();
        var stderr = Console.Error;
        // Standard error is captured to read the tamper report, then put back in finally so later
        // tests write to the real stream.
        Console.SetError(error);
        try
        {
            // The tampered value reads as 0, not as any changed number.
            Assert.Equal(0, (int)CampaignProgress.Deserialize(tampered).maxUnlockedLevelIndex);
        }
        finally
        {
            Console.SetError(stderr);
        }
        Assert.Contains("maxUnlockedLevelIndex", error.ToString());
        Assert.True(PintHelper.WasHacked);
        // WasHacked is static, so it is cleared here as at the start, keeping other tests from
        // seeing it.
        PintHelper.WasHacked = false;
    }

    [Fact]
    public void TextThatIsNotJsonDeserializesToNull()
    {
        Assert.Null(CampaignProgress.Deserialize("saved progress"));
    }

    [Fact]
    public void FriendScoreOnALevel()
    {
        var holder = new GameObject("Level");
        // The holder stays inactive while GameLogic is added, and GetScore is called on the bare
        // component with no level started.
        holder.SetActive(false);
        var logic = holder.AddComponent<GameLogic>();
        var friend = new FriendInfo { friendInfoResponse = new FriendInfo.Response { campaigns = new FriendInfo.CampaignsResponse { levels = new DictionaryFixed<Campaign, FriendInfo.LevelsResponse>() } } };
        friend.friendInfoResponse.campaigns.levels.Add(Campaign.Main, new FriendInfo.LevelsResponse { levelScores = new DictionaryFixed<int, int> { { 3, 700 } } });
        var level = Play.Level("Rn Gn");
        level.Index = 3;

        // Level 3 of the Main campaign finds 700; then level 4 is not in the map, Campaign.None
        // finds nothing, and a FriendInfo with no response gives 0 too.
        Assert.Equal(700, logic.GetScore(friend, level));
        level.Index = 4;
        Assert.Equal(0, logic.GetScore(friend, level));
        level.Campaign = Campaign.None;
        Assert.Equal(0, logic.GetScore(friend, level));
        Assert.Equal(0, logic.GetScore(new FriendInfo(), level));
    }

    [Fact]
    public void EditorViewPrefabsAndHelpers()
    {
        var level = Play.Level("Rn Gn\nBn Yn");
        EditorGui.level = level;
        // Setting the section's offsets changes those of EditorGui.level, and the section shares
        // that level's rows.
        var section = new Section { offsetX = 1, offsetY = 1 };
        Assert.Equal((1, 1), (level.offsetX, level.offsetY));
        // With both offsets 1, GetCell(0, 0) is rows[1].cells[1], the Yn cell, a Normal item.
        Assert.Equal(ItemKind.Normal, level.GetCell(0, 0).startItem);
        Assert.Same(level.rows, section.rows);

        Play.Start(Play.Level("Rn Gn\nBn Yn"));
        var prefabs = GamePrefabs.instance;
        // Prefab names join kind and colour, Key has no colour, and a Random colour with false, or
        // the None kind, finds nothing.
        Assert.Equal("NormalRed", prefabs.GetPrefab(ItemKind.Normal, ColorKind.Red).name);
        Assert.Equal("HarvestGreen", prefabs.GetPrefab(ItemKind.Harvest, ColorKind.Green).name);
        Assert.Equal("Key", prefabs.GetPrefab(ItemKind.Key).name);
        Assert.Null(prefabs.GetPrefab(ItemKind.Normal, ColorKind.Random, false));
        Assert.Null(prefabs.GetPrefab(ItemKind.None));
        Assert.Equal("X2Blue", prefabs.GetEditorTexture(ItemKind.NormalX2, ColorKind.Blue, true).name);

        Assert.Equal(1, EnumHelper.CampaignToInt(Campaign.Main));
        // No campaign follows Main: the next one is None.
        Assert.Equal(Campaign.None, EnumHelper.GetNextCampaign(Campaign.Main));
        // A bomb target with its colour left at the default fits a purple bomb, while an X2 target
        // does not fit a plain red Normal.
        Assert.True(CandyHelper.Fit(new ItemCount { ItemKind = ItemKind.Bomb }, ItemKind.Bomb, ColorKind.Purple));
        Assert.False(CandyHelper.Fit(new ItemCount { ItemKind = ItemKind.NormalX2 }, ItemKind.Normal, ColorKind.Red));
    }
}
