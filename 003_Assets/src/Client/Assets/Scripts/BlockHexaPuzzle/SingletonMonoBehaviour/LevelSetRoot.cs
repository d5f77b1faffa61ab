/*
 * Chooses the postfix of the level data set that DataContainer<Data.Root> uses. With IsABTesting
 * on, SetDataset makes a weighted pick among the serialized sets; otherwise it uses "MASTER".
 * Toggle steps to the next set and reloads.
 */
using System;
using UnityEngine;

public class LevelSetRoot : SingletonMonoBehaviour<LevelSetRoot>
{
    public bool IsABTesting = false;

    [SerializeField]
    LevelSetInfo[] LevelSets = null;

    /// <summary>
    /// The sum of every set's portion, which is the range passed to GetUniqueIndex.
    /// </summary>
    private int DataSetTotal
    {
        get
        {
            int total = 0;
            for (int i=0;i<LevelSets.Length;i++)
            {
                total += LevelSets[i].portion;
            }
            return total;
        }
    }

    public void SetDataset()
    {
        if(IsABTesting)
        {
            int index = BMCommon.BMTool.GetUniqueIndex(SingletonMonoBehaviour<LevelSetRoot>.Instance.DataSetTotal);
            // Running sum of portions. With portions 30 and 70 and index 45, the first set is
            // passed at 30, and 45 < 100 picks the second. An index not below the total sets no
            // postfix.
            int portion = 0;
            for(int i=0;i< LevelSets.Length; i++)
            {
                portion += LevelSets[i].portion;
                if(index < portion)
                {
                    DataContainer<Data.Root>.SetPostfix(LevelSets[i].name);
                    break;
                }
            }
        }
        else
        {
            DataContainer<Data.Root>.SetPostfix("MASTER");
        }
    }

    public void Toggle(Action onComplete = null)
    {
        var total = LevelSets.Length;
        
        for(int i=0; i<total;i++)
        {
            // Only a postfix matching a set name switches. Otherwise nothing reloads, but
            // onComplete still runs.
            if(DataContainer<Data.Root>.GetPostfix() == LevelSets[i].name)
            {
                // Wraps around, so with 3 sets, index 2 moves to 0.
                var next = (i + 1) % total;
                var set = LevelSets[next].name;

                DataContainer<Data.Root>.SetPostfix(set);
                DataContainer<Data.Root>.Reload();

                break;
            }
        }

        if (onComplete != null)
            onComplete();
    }

}
