/*
 * Marks data-driven quests as cleared when game events report progress, and formats each quest's
 * progress for display. Every reporter walks the shared quest array in
 * DataContainer<Data.Root>.Data and skips quests whose updateNumber is above the build's
 * PlannerBuild updateNumber. It then matches on the quest's successmethod string and, for some
 * kinds, on comma-separated fields in cleartarget. Clearing always follows one sequence: write a
 * PlayerPrefs marker, set record.isClear and call SaveContext, remove the marker, queue a
 * QuestNoticeOverlay with the quest index, raise onChangeQuest, and (outside Quest itself) call
 * Quest so quests that count other cleared quests are re-checked. QuestSuccessRate only reads the
 * same data.
 */
using UnityEngine;
using System;
using UnityEngine.SocialPlatforms.GameCenter;
using Facebook.Unity;

public static class QuestReporter
{
    /// <summary>
    /// Raised once for each quest this class clears, after its isClear flag is set and SaveContext
    /// has run, so listeners already see the new state. It stays null until something subscribes,
    /// which is why every call is null-checked.
    /// </summary>
    public static Action onChangeQuest;

    /// <summary>
    /// Clears the first released quest whose successmethod is "tutorial". The loop breaks on that
    /// quest whether or not it was already cleared, so at most one tutorial quest is handled per
    /// call and later quests with the same method are never reached.
    /// </summary>
    public static void Tutorial()
    {
        for(int i = 0; i < DataContainer<Data.Root>.Data.quests.Length; ++i)
        {
            // A quest whose updateNumber is greater than the build's is skipped outright: it is
            // neither cleared nor allowed to stop the search, so a later quest with the same
            // method can still match.
            if (DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
                continue;

            if(DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("tutorial"))
            {
                if (!DataContainer<Data.Root>.Data.quests[i].record.isClear)
                {
                    // The marker key must be absent here. If an earlier clear stopped between
                    // writing and deleting it, the key is still stored and the assert reports the
                    // reporter name held in it.
                    PriveLio.Diagnostics.Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
                    // The marker is saved before the quest record changes, so a clear that is
                    // interrupted before the marker is deleted leaves this name behind for the
                    // check above.
                    PlayerPrefs.SetString("save_assert_key", "QuestReporter.Tutorial");
                    PlayerPrefs.Save();

                    // The flag is set before SaveContext so the save call runs with the quest
                    // already marked cleared.
                    DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
                    DataContainer<Data.Root>.Data.quests[i].SaveContext();

                    // The marker is removed and saved only after SaveContext returns; if
                    // SaveContext throws, the marker stays stored.
                    PlayerPrefs.DeleteKey("save_assert_key");
                    PlayerPrefs.Save();
                    // The overlay gets the tag "Quest" and the array index i rather than the quest
                    // object itself.
                    OverlayQue.Add("QuestNoticeOverlay", new object[] { "Quest", i });

                    if (onChangeQuest != null)
                        onChangeQuest();
                    
                    // Called after this quest is flagged, so QuestClearCount already includes it.
                    // A "quest" quest whose threshold this clear reaches is cleared within the
                    // same call.
                    Quest();
                }

                // Reached for the first matching quest even when it was already cleared, ending
                // the search.
                break;
            }
        }        
    }

    /// <summary>
    /// Same flow as Tutorial for the first released quest with successmethod "touchquest". Repeated
    /// calls after it is cleared only find the flag set and break.
    /// </summary>
    public static void TouchQuest()
    {
        for (int i = 0; i < DataContainer<Data.Root>.Data.quests.Length; ++i)
        {
            if (DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
                continue;

            if (DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("touchquest"))
            {
                if (!DataContainer<Data.Root>.Data.quests[i].record.isClear)
                {
                    PriveLio.Diagnostics.Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
                    PlayerPrefs.SetString("save_assert_key", "QuestReporter.TouchQuest");
                    PlayerPrefs.Save();

                    DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
                    DataContainer<Data.Root>.Data.quests[i].SaveContext();

                    PlayerPrefs.DeleteKey("save_assert_key");
                    PlayerPrefs.Save();
                    OverlayQue.Add("QuestNoticeOverlay", new object[] { "Quest", i });

                    if (onChangeQuest != null)
                        onChangeQuest();

                    Quest();
                }

                break;
            }
        }
    }


    public static void VisitLeaderBoardOrAchievement()
    {
        // The condition is always true, so a call always tries to clear the first released
        // "leaderboardorachievement" quest.
        ReportCommonQuest(true, "leaderboardorachievement");
    }

    public static void SigninPlatform()
    {
        // Reports only while the Unity Social API's local user is authenticated; otherwise the
        // call does nothing and the quest can be reported again later.
        ReportCommonQuest(Social.localUser.authenticated, "signinplatform");
    }

    public static void SigninFacebook()
    {
        // Reports only while the Facebook SDK says a user is logged in.
        ReportCommonQuest(FB.IsLoggedIn, "signinfacebook");
    }

    /// <summary>
    /// Shared path for quests that need no target value. It returns at once when condition is
    /// false, and otherwise clears the first released quest whose successmethod equals method,
    /// breaking on it as Tutorial does. For example, SigninFacebook while logged out leaves the
    /// quest untouched.
    /// </summary>
    public static void ReportCommonQuest(bool condition, string method)
    {
        if (!condition)
            return;

        for (int i = 0; i < DataContainer<Data.Root>.Data.quests.Length; ++i)
        {
            if (DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
                continue;

            if (DataContainer<Data.Root>.Data.quests[i].successmethod.Equals(method))
            {
                if (!DataContainer<Data.Root>.Data.quests[i].record.isClear)
                {
                    PriveLio.Diagnostics.Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
                    PlayerPrefs.SetString("save_assert_key", "QuestReporter.TouchQuest");
                    PlayerPrefs.Save();

                    DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
                    DataContainer<Data.Root>.Data.quests[i].SaveContext();

                    PlayerPrefs.DeleteKey("save_assert_key");
                    PlayerPrefs.Save();
                    OverlayQue.Add("QuestNoticeOverlay", new object[] { "Quest", i });

                    if (onChangeQuest != null)
                        onChangeQuest();

                    Quest();
                }

                break;
            }
        }


    }

    /// <summary>
    /// Needs both successmethod "purchase" and cleartarget exactly "hint". Purchase quests with any
    /// other target are passed over and the loop keeps looking, so an "adfree" purchase quest
    /// earlier in the array does not block this one.
    /// </summary>
    public static void PurchaseHint()
    {
        for (int i = 0; i < DataContainer<Data.Root>.Data.quests.Length; ++i)
        {
            if (DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
                continue;

            if (DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("purchase") &&
                DataContainer<Data.Root>.Data.quests[i].cleartarget.Equals("hint"))
            {
                if (!DataContainer<Data.Root>.Data.quests[i].record.isClear)
                {
                    PriveLio.Diagnostics.Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
                    PlayerPrefs.SetString("save_assert_key", "QuestReporter.PurchaseHint");
                    PlayerPrefs.Save();

                    DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
                    DataContainer<Data.Root>.Data.quests[i].SaveContext();

                    PlayerPrefs.DeleteKey("save_assert_key");
                    PlayerPrefs.Save();
                    OverlayQue.Add("QuestNoticeOverlay", new object[] { "Quest", i });

                    if (onChangeQuest != null)
                        onChangeQuest();
                    
                    Quest();
                }

                break;
            }
        }        
    }

    /// <summary>
    /// Same as PurchaseHint, but for the purchase quest whose cleartarget is exactly "adfree".
    /// </summary>
    public static void PurchaseaAdfree()
    {
        for (int i = 0; i < DataContainer<Data.Root>.Data.quests.Length; ++i)
        {
            if (DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
                continue;

            if (DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("purchase") &&
                DataContainer<Data.Root>.Data.quests[i].cleartarget.Equals("adfree"))
            {
                if (!DataContainer<Data.Root>.Data.quests[i].record.isClear)
                {
                    PriveLio.Diagnostics.Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
                    PlayerPrefs.SetString("save_assert_key", "QuestReporter.PurchaseaAdfree");
                    PlayerPrefs.Save();

                    DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
                    DataContainer<Data.Root>.Data.quests[i].SaveContext();

                    PlayerPrefs.DeleteKey("save_assert_key");
                    PlayerPrefs.Save();
                    OverlayQue.Add("QuestNoticeOverlay", new object[] { "Quest", i });

                    if (onChangeQuest != null)
                        onChangeQuest();
                    
                    Quest();
                }

                break;
            }
        }        
    }

    /// <summary>
    /// Checks timed quests against the current package, with cleartarget read as
    /// "package,levelCount,seconds".
    /// </summary>
    public static void Time()
    {
        for(int i = 0; i < DataContainer<Data.Root>.Data.quests.Length; ++i)
        {
            if (DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
                continue;

            // Already-cleared quests are filtered out in this condition, and the loop has no
            // break, so every open time quest for the current package is checked in one call.
            if (DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("time") &&
                !DataContainer<Data.Root>.Data.quests[i].record.isClear)
            {
                // cleartarget needs at least three comma fields; with fewer, reading index 2 or 1
                // below throws.
                string[] splitCleartarget = DataContainer<Data.Root>.Data.quests[i].cleartarget.Split(',');

                // continue, not break, so time quests for other packages do not end the search.
                if (!splitCleartarget[0].Equals(DataContainer<Data.Root>.Data.currentPackage.name))
                    continue;

                Data.Package package = DataContainer<Data.Root>.Data.currentPackage;
                float clearTime = Convert.ToSingle(splitCleartarget[2]);

                int count = 0;
                // Levels are counted in order, and counting stops at the first uncleared level, so
                // levels cleared after a gap are ignored. A level counts when its playTime is at
                // most clearTime. Example: "A,3,60" with playTimes 50, 70, 40 and then an
                // uncleared level gives count 2, below 3, so the quest stays open.
                for (int j = 0; j < package.levels.Length; ++j)
                {
                    if (!package.levels[j].record.isClear)
                        break;

                    if (clearTime >= package.levels[j].record.playTime)
                        ++count;
                }

                // Field 1 is the required number of levels; reaching or passing it clears the
                // quest.
                if (count >= Convert.ToInt32(splitCleartarget[1]))
                {
                    PriveLio.Diagnostics.Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
                    PlayerPrefs.SetString("save_assert_key", "QuestReporter.Time");
                    PlayerPrefs.Save();

                    DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
                    DataContainer<Data.Root>.Data.quests[i].SaveContext();

                    PlayerPrefs.DeleteKey("save_assert_key");
                    PlayerPrefs.Save();
                    OverlayQue.Add("QuestNoticeOverlay", new object[] { "Quest", i });

                    if (onChangeQuest != null)
                        onChangeQuest();
                    
                    Quest();
                }
            }
        }
    }

    /// <summary>
    /// Checks the quest for the level just played, with cleartarget read as
    /// "package,level,maxMoves". The level field is 1-based and is compared with currentLevel.num +
    /// 1.
    /// </summary>
    public static void Turn()
    {
        for(int i = 0; i < DataContainer<Data.Root>.Data.quests.Length; ++i)
        {
            if (DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
                continue;

            if(DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("turn"))
            {
                string[] splitCleartarget = DataContainer<Data.Root>.Data.quests[i].cleartarget.Split(',');

                if (!splitCleartarget[0].Equals(DataContainer<Data.Root>.Data.currentPackage.name))
                    continue;

                // Example: a quest "A,4,20" matches only while currentPackage is A and
                // currentLevel.num is 3.
                if (Convert.ToInt32(splitCleartarget[1]) != DataContainer<Data.Root>.Data.currentLevel.num + 1)
                    continue;

                // Clears when moveCount is at or below field 2: with "A,4,20", 20 moves clears and
                // 21 does not.
                if (!DataContainer<Data.Root>.Data.quests[i].record.isClear &&
                    DataContainer<Data.Root>.Data.currentLevel.record.moveCount <= Convert.ToInt32(splitCleartarget[2]))
                {
                    PriveLio.Diagnostics.Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
                    PlayerPrefs.SetString("save_assert_key", "QuestReporter.Turn");
                    PlayerPrefs.Save();

                    DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
                    DataContainer<Data.Root>.Data.quests[i].SaveContext();

                    PlayerPrefs.DeleteKey("save_assert_key");
                    PlayerPrefs.Save();
                    OverlayQue.Add("QuestNoticeOverlay", new object[] { "Quest", i });

                    if (onChangeQuest != null)
                        onChangeQuest();
                    
                    Quest();
                }

                // The break is reached once package and level match, even if the move count was
                // too high or the quest was already cleared. Another turn quest for the same level
                // later in the array is never checked.
                break;
            }
        }
    }

    /// <summary>
    /// Clears the first released "clear" quest naming the current package and the 1-based current
    /// level. No level record is checked here, so any report for that level counts.
    /// </summary>
    public static void Clear()
    {
        for (int i = 0; i < DataContainer<Data.Root>.Data.quests.Length; ++i)
        {
            if (DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
                continue;

            if (DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("clear"))
            {
                string[] splitCleartarget = DataContainer<Data.Root>.Data.quests[i].cleartarget.Split(',');

                // Quests for other packages or levels continue the loop; the break below is
                // reached only on a package and level match.
                if (!splitCleartarget[0].Equals(DataContainer<Data.Root>.Data.currentPackage.name))
                    continue;

                if (Convert.ToInt32(splitCleartarget[1]) != DataContainer<Data.Root>.Data.currentLevel.num + 1)
                    continue;

                if (!DataContainer<Data.Root>.Data.quests[i].record.isClear)
                {
                    PriveLio.Diagnostics.Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
                    PlayerPrefs.SetString("save_assert_key", "QuestReporter.Clear");
                    PlayerPrefs.Save();

                    DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
                    DataContainer<Data.Root>.Data.quests[i].SaveContext();

                    PlayerPrefs.DeleteKey("save_assert_key");
                    PlayerPrefs.Save();
                    OverlayQue.Add("QuestNoticeOverlay", new object[] { "Quest", i });

                    if (onChangeQuest != null)
                        onChangeQuest();

                    Quest();
                }

                break;
            }
        }
    }

    /// <summary>
    /// Clears the first released "packageclear" quest whose first cleartarget field equals the
    /// current package name. No level records are checked here; each call is taken as the package
    /// being complete.
    /// </summary>
    public static void PackageClear()
    {
        for (int i = 0; i < DataContainer<Data.Root>.Data.quests.Length; ++i)
        {
            if (DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
                continue;

            if (DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("packageclear"))
            {
                string[] splitCleartarget = DataContainer<Data.Root>.Data.quests[i].cleartarget.Split(',');

                if (!splitCleartarget[0].Equals(DataContainer<Data.Root>.Data.currentPackage.name))
                    continue;

                if (!DataContainer<Data.Root>.Data.quests[i].record.isClear)
                {
                    PriveLio.Diagnostics.Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
                    PlayerPrefs.SetString("save_assert_key", "QuestReporter.PackageClear");
                    PlayerPrefs.Save();

                    DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
                    DataContainer<Data.Root>.Data.quests[i].SaveContext();

                    PlayerPrefs.DeleteKey("save_assert_key");
                    PlayerPrefs.Save();
                    OverlayQue.Add("QuestNoticeOverlay", new object[] { "Quest", i });

                    if (onChangeQuest != null)
                        onChangeQuest();

                    Quest();
                }

                break;
            }
        }
    }

    /// <summary>
    /// Compares the cumulative allMoveCount, read once before the loop, with field 0 of each "move"
    /// quest. With no break, every threshold already met clears in one call: at 1000 moves, quests
    /// set to 500 and 1000 both clear, each with its own overlay and event.
    /// </summary>
    public static void Move()
    {
        int allMoveCount = DataContainer<Data.Root>.Data.userdata.record.allMoveCount;
        
        for (int i = 0; i < DataContainer<Data.Root>.Data.quests.Length; ++i)
        {
            if (DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
                continue;

            if (DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("move"))
            {
                string[] splitCleartarget = DataContainer<Data.Root>.Data.quests[i].cleartarget.Split(',');

                if (!DataContainer<Data.Root>.Data.quests[i].record.isClear &&
                    allMoveCount >= Convert.ToInt32(splitCleartarget[0]))
                {
                    PriveLio.Diagnostics.Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
                    PlayerPrefs.SetString("save_assert_key", "QuestReporter.Move");
                    PlayerPrefs.Save();

                    DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
                    DataContainer<Data.Root>.Data.quests[i].SaveContext();

                    PlayerPrefs.DeleteKey("save_assert_key");
                    PlayerPrefs.Save();
                    OverlayQue.Add("QuestNoticeOverlay", new object[] { "Quest", i });

                    if (onChangeQuest != null)
                        onChangeQuest();
                    
                    Quest();
                }
            }
        }
    }

    /// <summary>
    /// Clears the first released "fivestar" quest; the first match ends the search even if already
    /// cleared.
    /// </summary>
    public static void FiveStar()
    {
        for (int i = 0; i < DataContainer<Data.Root>.Data.quests.Length; ++i)
        {
            if (DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
                continue;

            if (DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("fivestar"))
            {
                if (!DataContainer<Data.Root>.Data.quests[i].record.isClear)
                {
                    PriveLio.Diagnostics.Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
                    PlayerPrefs.SetString("save_assert_key", "QuestReporter.FiveStar");
                    PlayerPrefs.Save();

                    DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
                    DataContainer<Data.Root>.Data.quests[i].SaveContext();

                    PlayerPrefs.DeleteKey("save_assert_key");
                    PlayerPrefs.Save();
                    OverlayQue.Add("QuestNoticeOverlay", new object[] { "Quest", i });

                    if (onChangeQuest != null)
                        onChangeQuest();

                    Quest();
                }

                break;
            }
        }
    }

    /// <summary>
    /// Clears the first released "firstrotate" quest, with the same single-match rule.
    /// </summary>
    public static void FirstRotate()
    {
        for (int i = 0; i < DataContainer<Data.Root>.Data.quests.Length; ++i)
        {
            if (DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
                continue;

            if (DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("firstrotate"))
            {
                if (!DataContainer<Data.Root>.Data.quests[i].record.isClear)
                {
                    PriveLio.Diagnostics.Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
                    PlayerPrefs.SetString("save_assert_key", "QuestReporter.FirstRotate");
                    PlayerPrefs.Save();

                    DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
                    DataContainer<Data.Root>.Data.quests[i].SaveContext();

                    PlayerPrefs.DeleteKey("save_assert_key");
                    PlayerPrefs.Save();
                    OverlayQue.Add("QuestNoticeOverlay", new object[] { "Quest", i });

                    if (onChangeQuest != null)
                        onChangeQuest();

                    Quest();
                }

                break;
            }
        }
    }

    /// <summary>
    /// Clears the first released "firstdaily" quest, with the same single-match rule.
    /// </summary>
    public static void FirstDaily()
    {
        for (int i = 0; i < DataContainer<Data.Root>.Data.quests.Length; ++i)
        {
            if (DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
                continue;

            if (DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("firstdaily"))
            {
                if (!DataContainer<Data.Root>.Data.quests[i].record.isClear)
                {
                    PriveLio.Diagnostics.Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
                    PlayerPrefs.SetString("save_assert_key", "QuestReporter.FirstDaily");
                    PlayerPrefs.Save();

                    DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
                    DataContainer<Data.Root>.Data.quests[i].SaveContext();

                    PlayerPrefs.DeleteKey("save_assert_key");
                    PlayerPrefs.Save();
                    OverlayQue.Add("QuestNoticeOverlay", new object[] { "Quest", i });

                    if (onChangeQuest != null)
                        onChangeQuest();

                    Quest();
                }

                break;
            }
        }
    }

    /// <summary>
    /// Compares userdata's dailyClearCount with field 0 of each "daliyclear" quest. As in Move
    /// there is no break, so every met threshold clears in one call.
    /// </summary>
    public static void DaliyClear()
    {
        int dailyClearCount = DataContainer<Data.Root>.Data.userdata.record.dailyClearCount;

        for(int i = 0; i < DataContainer<Data.Root>.Data.quests.Length; ++i)
        {
            if (DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
                continue;

            if(DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("daliyclear"))
            {
                string[] splitCleartarget = DataContainer<Data.Root>.Data.quests[i].cleartarget.Split(',');

                if(!DataContainer<Data.Root>.Data.quests[i].record.isClear &&
                    dailyClearCount >= Convert.ToInt32(splitCleartarget[0]))
                {
                    PriveLio.Diagnostics.Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
                    PlayerPrefs.SetString("save_assert_key", "QuestReporter.DailyClear");
                    PlayerPrefs.Save();

                    DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
                    DataContainer<Data.Root>.Data.quests[i].SaveContext();

                    PlayerPrefs.DeleteKey("save_assert_key");
                    PlayerPrefs.Save();
                    OverlayQue.Add("QuestNoticeOverlay", new object[] { "Quest", i });

                    if (onChangeQuest != null)
                        onChangeQuest();
                    
                    Quest();
                }
            }
        }
    }

    /// <summary>
    /// Compares the count from PackageClearCount, taken once before the loop, with field 0 of each
    /// "crown" quest, clearing all whose threshold is met.
    /// </summary>
    public static void Crown()
    {
        int cleardPackageCount = DataContainer<Data.Root>.Data.PackageClearCount();

        for (int i = 0; i < DataContainer<Data.Root>.Data.quests.Length; ++i)
        {
            if (DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
                continue;

            if(DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("crown"))
            {
                string[] splitCleartarget = DataContainer<Data.Root>.Data.quests[i].cleartarget.Split(',');

                if(!DataContainer<Data.Root>.Data.quests[i].record.isClear &&
                    cleardPackageCount >= Convert.ToInt32(splitCleartarget[0]))
                {
                    PriveLio.Diagnostics.Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
                    PlayerPrefs.SetString("save_assert_key", "QuestReporter.Crown");
                    PlayerPrefs.Save();

                    DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
                    DataContainer<Data.Root>.Data.quests[i].SaveContext();

                    PlayerPrefs.DeleteKey("save_assert_key");
                    PlayerPrefs.Save();
                    OverlayQue.Add("QuestNoticeOverlay", new object[] { "Quest", i });

                    if (onChangeQuest != null)
                        onChangeQuest();
                    
                    Quest();
                }
            }
        }
    }

    /// <summary>
    /// Clears "quest" quests, whose field 0 is a number of cleared quests compared with
    /// QuestClearCount. Every other reporter calls this after each clear, and it does not call
    /// itself.
    /// </summary>
    public static void Quest()
    {
        int questClearCount = DataContainer<Data.Root>.Data.QuestClearCount();

        for(int i = 0; i < DataContainer<Data.Root>.Data.quests.Length; ++i)
        {
            if (DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
                continue;

            if (DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("quest"))
            {
                string[] splitCleartarget = DataContainer<Data.Root>.Data.quests[i].cleartarget.Split(',');

                if(!DataContainer<Data.Root>.Data.quests[i].record.isClear &&
                    questClearCount >= Convert.ToInt32(splitCleartarget[0]))
                {
                    PriveLio.Diagnostics.Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
                    PlayerPrefs.SetString("save_assert_key", "QuestReporter.Quest");
                    PlayerPrefs.Save();

                    DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
                    DataContainer<Data.Root>.Data.quests[i].SaveContext();
                    // Recounting after each clear lets quests later in the array see the new
                    // total. Example: count 5 with thresholds 5 at index 2 and 6 at index 7; index
                    // 2 clears, the count becomes 6, and index 7 clears in the same pass. If the 6
                    // quest came first, it would wait for the next call.
                    questClearCount = DataContainer<Data.Root>.Data.QuestClearCount();

                    PlayerPrefs.DeleteKey("save_assert_key");
                    PlayerPrefs.Save();
                    OverlayQue.Add("QuestNoticeOverlay", new object[] { "Quest", i });

                    // Unlike the other reporters, no Quest call follows; the recount above covers
                    // the rest of this pass.
                    if (onChangeQuest != null)
                        onChangeQuest();
                }
            }
        }
    }

    /// <summary>
    /// Builds a "progress/target" string for display without changing any quest. A cleared quest
    /// shows its target on both sides; an open one shows live progress from the saved data.
    /// </summary>
    public static string QuestSuccessRate(Data.Quest quest)
    {
        if (quest.successmethod.Equals("time"))
        {
            string[] splitCleartarget = quest.cleartarget.Split(',');
            
            if (quest.record.isClear)
                return string.Format("{0}/{1}", splitCleartarget[1], splitCleartarget[1]);

            // The package is found by name rather than by currentPackage, so progress can be shown
            // for any package. FindIndex gives -1 when no package has that name, and indexing with
            // -1 throws.
            int targetPackageIndex = Array.FindIndex(DataContainer<Data.Root>.Data.packages, 
                item => item.name.Equals(splitCleartarget[0]));

            Data.Package package = DataContainer<Data.Root>.Data.packages[targetPackageIndex];
            float clearTime = Convert.ToSingle(splitCleartarget[2]);

            int count = 0;
            // Same counting rule as Time: levels in order up to the first uncleared one, counting
            // those with playTime at most clearTime.
            for (int j = 0; j < package.levels.Length; ++j)
            {
                if (!package.levels[j].record.isClear)
                    break;

                if (clearTime >= package.levels[j].record.playTime)
                    ++count;
            }

            return string.Format("{0}/{1}", count, splitCleartarget[1]);
        }
        else if (quest.successmethod.Equals("packageclear"))
        {
            // The whole cleartarget is compared with package names here, while PackageClear
            // compares only its first comma field; the two agree when cleartarget holds just the
            // name.
            int targetPackageIndex = Array.FindIndex(DataContainer<Data.Root>.Data.packages,
                item => item.name.Equals(quest.cleartarget));

            Data.Package package = DataContainer<Data.Root>.Data.packages[targetPackageIndex];

            // Uses the package's level count as the target, so the text reads like "12/20" rather
            // than a one-step "0/1".
            if (quest.record.isClear)
                return string.Format("{0}/{1}", package.levels.Length, package.levels.Length);
            else
                return string.Format("{0}/{1}", package.ClearCount(), package.levels.Length);
        }
        else if (quest.successmethod.Equals("daliyclear"))
        {
            // cleartarget is printed as-is for the target, so it appears in full even if it holds
            // more than one field; progress is the stored daily clear count.
            if (quest.record.isClear)
                return string.Format("{0}/{1}", quest.cleartarget, quest.cleartarget);
            else
                return string.Format("{0}/{1}", DataContainer<Data.Root>.Data.userdata.record.dailyClearCount, quest.cleartarget);
        }
        else if (quest.successmethod.Equals("quest"))
        {
            // Progress is the live QuestClearCount, the same value Quest compares against.
            if (quest.record.isClear)
                return string.Format("{0}/{1}", quest.cleartarget, quest.cleartarget);
            else
                return string.Format("{0}/{1}", DataContainer<Data.Root>.Data.QuestClearCount(), quest.cleartarget);
        }
        else if (quest.successmethod.Equals("crown"))
        {
            // Progress is the live PackageClearCount, the same value Crown compares against.
            if (quest.record.isClear)
                return string.Format("{0}/{1}", quest.cleartarget, quest.cleartarget);
            else
                return string.Format("{0}/{1}", DataContainer<Data.Root>.Data.PackageClearCount(), quest.cleartarget);
        }
        else if (quest.successmethod.Equals("move"))
        {
            // Progress is the cumulative allMoveCount that Move checks, so it can exceed the
            // target shown.
            if (quest.record.isClear)
                return string.Format("{0}/{1}", quest.cleartarget, quest.cleartarget);
            else
                return string.Format("{0}/{1}", DataContainer<Data.Root>.Data.userdata.record.allMoveCount, quest.cleartarget);

        }

        // Any other method, including tutorial, purchase, turn and clear, is shown as a single
        // step.
        return quest.record.isClear ? "1/1" : "0/1";
    }
}
