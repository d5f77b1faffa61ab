// The editor's asset build: makes 003_Assets/Data/Root.bytes from levels made by the game's EditGenerator
// (run as the EditScene runs it, in a scratch working folder), with the packages, multipackages, quests and
// records that the game looks up. Seeded, so every run makes the same file.
using System;
using System.IO;
using Data;
using JsonFx.Json;

public static class MakeData
{
    const int Seed = 20170301;

    static readonly EditGenerator generator = new EditGenerator();

    public static void Run(string output)
    {
        output = Path.GetFullPath(output);
        string home = Directory.GetCurrentDirectory();
        DirectoryInfo work = Directory.CreateTempSubdirectory("bhp-data-");
        Directory.CreateDirectory(Path.Combine(work.FullName, "Assets/Data/text"));
        Directory.SetCurrentDirectory(work.FullName);
        UnityEngine.Random.InitState(Seed);

        Data.Root root;
        try
        {
            root = Build();
        }
        finally
        {
            Directory.SetCurrentDirectory(home);
            work.Delete(true);
        }

        Directory.CreateDirectory(Path.GetDirectoryName(output));
        using (FileStream stream = File.Create(output))
        {
            new DataBuilder().Serialize(stream, root);
        }
        Console.WriteLine("MakeData: wrote " + output + " (" + new FileInfo(output).Length + " bytes)");
    }

    static Data.Root Build()
    {
        // A batch: { levels, width min, width max, height min, height max, tiles a block min, max, blocks, fake blocks }.
        Package premium = Make("Premium", "Premium", "Hand-picked large boards", "star", "300", false, false,
            new[] { 30, 5, 5, 6, 6, 4, 6, 6, 0 }, new[] { 30, 6, 6, 6, 6, 4, 6, 7, 0 });
        premium.iap = "package_premium";

        Package daily3 = Make("Daily3", "Daily Rotate", "A rotate puzzle a day", null, null, true, true,
            new[] { 366, 5, 5, 5, 5, 4, 6, 5, 0 });

        Data.Root root = new Data.Root
        {
            options = new Options { key = "options" },
            tutorialdata = new TutorialData { key = "tutorialdata" },
            userdata = new UserData { key = "userdata" },
            packages = new[]
            {
                Make("Novice", "Novice", "Your first boards", null, null, false, false,
                    new[] { 10, 3, 3, 3, 3, 3, 6, 2, 0 }, new[] { 10, 3, 4, 3, 4, 3, 6, 3, 0 }),
                Make("Beginner", "Beginner", "Small boards, few blocks", null, null, false, false,
                    new[] { 50, 4, 4, 4, 4, 4, 6, 3, 0 }, new[] { 50, 4, 4, 5, 5, 4, 6, 4, 0 }),
                Make("Easy", "Easy", "A little more to fit", "packageClear", "Beginner", false, false,
                    new[] { 50, 4, 4, 5, 5, 4, 6, 4, 0 }, new[] { 50, 5, 5, 5, 5, 4, 6, 5, 0 }),
                Make("Normal", "Normal", "Five and six blocks", "packageClear", "Easy", false, false,
                    new[] { 60, 5, 5, 5, 5, 4, 6, 5, 0 }, new[] { 60, 5, 5, 6, 6, 4, 6, 6, 0 }),
                Make("Hard", "Hard", "Big boards", "packageClear", "Normal", false, false,
                    new[] { 60, 5, 5, 6, 6, 4, 6, 6, 0 }, new[] { 60, 6, 6, 6, 6, 4, 6, 7, 0 }),
                Make("Expert", "Expert", "Beware of the fake block", "packageClear", "Hard", false, false,
                    new[] { 60, 6, 6, 6, 6, 4, 6, 7, 1 }, new[] { 60, 6, 6, 6, 6, 3, 6, 8, 1 }),
                premium,
                Make("Rotate1", "Rotate", "Turn the blocks to fit", null, null, true, false,
                    new[] { 30, 4, 4, 4, 4, 4, 6, 3, 0 }, new[] { 30, 4, 4, 5, 5, 4, 6, 4, 0 }),
                Make("Rotate2", "Rotate+", "More blocks to turn", "packageClear", "Rotate1", true, false,
                    new[] { 30, 5, 5, 5, 5, 4, 6, 5, 0 }, new[] { 30, 5, 5, 6, 6, 4, 6, 6, 0 }),
                Make("Daily1", "Daily Easy", "An easy puzzle a day", null, null, false, true,
                    new[] { 366, 4, 4, 4, 5, 4, 6, 4, 0 }),
                Make("Daily2", "Daily Hard", "A hard puzzle a day", null, null, false, true,
                    new[] { 366, 6, 6, 6, 6, 4, 6, 7, 1 }),
                daily3,
                Make("Daily4", "Daily Normal", "A normal puzzle a day", null, null, false, true,
                    new[] { 366, 5, 5, 5, 6, 4, 6, 6, 0 }),
            },
            multipackages = new[]
            {
                Make("multiround1", "Round 1", "Easy", null, null, false, false, new[] { 30, 4, 4, 4, 4, 4, 6, 3, 0 }),
                Make("multiround2", "Round 2", "Normal", null, null, false, false, new[] { 30, 5, 5, 5, 5, 4, 6, 5, 0 }),
                Make("multiround3", "Round 3", "Hard", null, null, false, false, new[] { 30, 6, 6, 6, 6, 4, 6, 7, 0 }),
            },
            quests = Quests(
                // successmethod, cleartarget, title, desc, action, reward count
                new[] { "tutorial", null, "How to Play", "Finish the tutorial", "Popup,TutorialPopup", "1" },
                new[] { "touchquest", null, "Quest Board", "Open the quest board", null, "1" },
                new[] { "clear", "Novice,10", "Warm Up", "Clear level 10 of Novice", "Scene,LevelScene,Novice", "1" },
                new[] { "packageclear", "Novice", "Novice Crown", "Clear the Novice package", "Scene,LevelScene,Novice", "2" },
                new[] { "clear", "Beginner,20", "Getting There", "Clear level 20 of Beginner", "Scene,LevelScene,Beginner", "1" },
                new[] { "turn", "Beginner,5,4", "Few Moves", "Clear level 5 of Beginner in 4 moves", "Scene,LevelScene,Beginner", "2" },
                new[] { "time", "Beginner,10,30", "Quick Hands", "Clear Beginner levels 1-10 in 30 seconds each", "Scene,LevelScene,Beginner", "2" },
                new[] { "packageclear", "Beginner", "Beginner Crown", "Clear the Beginner package", "Scene,LevelScene,Beginner", "3" },
                new[] { "move", "300", "Mover", "Move blocks 300 times", null, "1" },
                new[] { "crown", "3", "Three Crowns", "Clear 3 packages", null, "3" },
                new[] { "firstrotate", null, "Spin It", "Open the rotate mode", "Scene,LevelScene,Rotate1", "1" },
                new[] { "firstdaily", null, "Every Day", "Open the daily puzzles", "Popup,DailyPuzzlePopup", "1" },
                new[] { "daliyclear", "10", "Daily Habit", "Clear 10 daily puzzles", "Popup,DailyPuzzlePopup", "3" },
                new[] { "fivestar", null, "Five Stars", "Rate the game", null, "1" },
                new[] { "purchase", "hint", "Hint Shopper", "Buy hints", null, "1" },
                new[] { "purchase", "adfree", "No More Ads", "Remove the ads", null, "3" },
                new[] { "signinfacebook", null, "Friends", "Sign in with Facebook", null, "1" },
                new[] { "signinplatform", null, "Player", "Sign in to Google Play", "GooglePlay", "1" },
                new[] { "leaderboardorachievement", null, "Ranker", "Visit the leaderboard or achievements", "GooglePlay", "1" },
                new[] { "quest", "10", "Quest Master", "Clear 10 quests", null, "3" }),
        };
        // Each regular package's achievement, in the game's own form (as AchievementReporter's hint achievements).
        foreach (Package p in root.packages)
        {
            p.achieveKey = p.isDaily ? null : "com.privelio.ap.blockhexapuzzle.achievement." + p.name.ToLowerInvariant();
        }
        return root;
    }

    // The package's levels, made one by one into <name>_package.txt and read back as the editor does.
    static Package Make(string name, string display, string desc, string condition, string target, bool rotate, bool daily, params int[][] batches)
    {
        File.WriteAllText("Assets/Data/text/" + name + "_package.txt", "[]");
        Level[] levels = new Level[0];
        foreach (int[] b in batches)
        {
            for (int made = 0; made < b[0]; made++)
            {
                generator.GeneratorLevel(name, 1, b[1], b[2], b[3], b[4], b[5], b[6], b[7], 999, false, rotate, b[8] > 0, b[8], false, null);
                levels = JsonReader.Deserialize<Level[]>(JsonFileSystem.Read(name + "_package"));
                if (!FitsTheTray(levels[levels.Length - 1], rotate))
                {
                    generator.Delete(name, levels.Length - 1);
                    made--;
                }
            }
        }
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i].num = i;
            levels[i].key = "level:" + name + ":" + i;
        }
        return new Package
        {
            key = "package:" + name, name = name, display = display, desc = desc, unLockCondition = condition,
            unLockTarget = target, isRotateMode = rotate, isDaily = daily, levels = levels,
        };
    }

    // Every piece of a level must find a place in the tray: the game's PuzzleCtrl lays the level out as PlayScene does.
    static bool FitsTheTray(Level level, bool rotate)
    {
        if (tray == null)
        {
            Program.BuildSettings();
            tray = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<PuzzleCtrl>("PuzzleCtrl"));
        }
        // PlaySceneHandler.InitMapInfo's board.
        BlockCoordinate.coordinate.sizeX = 1.78f;
        BlockCoordinate.coordinate.sizeY = 1.78f * 0.866f;
        BlockCoordinate.coordinate.width = level.width;
        BlockCoordinate.coordinate.height = level.height;
        tray.LoadLevel(level, false, false, rotate);
        // A piece laid in the tray stands at z -2 there; one with no place left keeps its board spot at z -3.
        bool fits = true;
        for (int i = 0; i < level.level.Length; i++)
        {
            fits &= UnityEngine.Mathf.Abs(tray.transform.Find("boxInitRoot" + i).localPosition.z + 2f) < 0.01f;
        }
        UnityEngine.Engine.Step();
        return fits;
    }

    static PuzzleCtrl tray;

    static Quest[] Quests(params string[][] rows)
    {
        Quest[] quests = new Quest[rows.Length];
        for (int i = 0; i < rows.Length; i++)
        {
            string[] r = rows[i];
            quests[i] = new Quest
            {
                key = "quest:" + i, num = i, successmethod = r[0], cleartarget = r[1], title = r[2], desc = r[3],
                completemessage = r[3] + ": done!", action = r[4], reward = "hint", rewardCount = int.Parse(r[5]),
            };
        }
        return quests;
    }
}
