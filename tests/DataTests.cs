using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>The game data: DataBuilder's file, the records kept in PlayerPrefs, and the counts built on them.</summary>
public class DataTests
{
    static Data.Root Fresh()
    {
        Engine.Reset();
        PlayerPrefs.UseFile(Path.Combine(Path.GetTempPath(), "bhp-tests", Guid.NewGuid().ToString("N") + ".json"));
        DataContainer<Data.Root>.Reload();
        return DataContainer<Data.Root>.Data;
    }

    [Fact]
    public void DataBuilderWritesTheGameDataAndReadsItBackEqual()
    {
        Data.Root root = Fresh();
        MemoryStream stream = new MemoryStream();
        new DataBuilder().Serialize(stream, root);
        stream.Position = 0;
        Data.Root back = (Data.Root)new DataBuilder().Deserialize(stream, null, typeof(Data.Root));

        Assert.True(root.packages.Length > 0 && root.quests.Length > 0 && root.packages[0].levels.Length > 0);
        Assert.Equal(JsonConvert.SerializeObject(root), JsonConvert.SerializeObject(back));
    }

    [Fact]
    public void ASavedLevelRecordIsSeenAgainAfterReloadAndCountsAsAStar()
    {
        Data.Root root = Fresh();
        Data.Level level = root.packages[0].levels[3];
        level.record.isClear = true;
        level.record.playTime = 12.5f;
        level.SaveContext();
        Data.Quest quest = root.quests[0];
        quest.record.isClear = true;
        quest.SaveContext();
        Data.Package multi = root.multipackages[1];
        multi.record.page = 1;
        multi.SaveContext();
        multi.levels[2].record.isClear = true;
        multi.levels[2].SaveContext();

        DataContainer<Data.Root>.Reload();
        Data.Root again = DataContainer<Data.Root>.Data;

        Assert.NotSame(root, again);
        Assert.True(again.packages[0].levels[3].record.isClear);
        Assert.Equal(12.5f, again.packages[0].levels[3].record.playTime);
        Assert.False(again.packages[0].levels[2].record.isClear);
        Assert.Equal(1, again.multipackages[1].record.page);
        Assert.True(again.multipackages[1].levels[2].record.isClear);
        Assert.Equal(1, again.StarCount());
        Assert.Equal(1, again.packages[0].ClearCount());
        Assert.Equal(0, again.packages[0].ClearCount(3));
        Assert.Equal(1, again.QuestClearCount());
        Assert.Equal(0, again.PackageClearCount());
    }

    [Fact]
    public void EachDataSetKeepsItsOwnProgress()
    {
        Data.Root root = Fresh();
        string postfix = DataContainer<Data.Root>.GetPostfix();
        try
        {
            DataContainer<Data.Root>.SetPostfix("A");
            DataContainer<Data.Root>.Reload();
            DataContainer<Data.Root>.Data.packages[0].levels[0].record.isClear = true;
            DataContainer<Data.Root>.Data.packages[0].levels[0].SaveContext();

            DataContainer<Data.Root>.SetPostfix("B");
            DataContainer<Data.Root>.Reload();
            Assert.Equal(0, DataContainer<Data.Root>.Data.StarCount());

            DataContainer<Data.Root>.SetPostfix("A");
            DataContainer<Data.Root>.Reload();
            Assert.Equal(1, DataContainer<Data.Root>.Data.StarCount());
        }
        finally
        {
            DataContainer<Data.Root>.SetPostfix(postfix);
            DataContainer<Data.Root>.Reload();
        }
    }
}
