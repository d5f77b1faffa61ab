/*
 * Holds the editor's level-generation settings and exposes one public method per editor command.
 * Each such method only forwards its arguments to the matching Action, and only if something has
 * subscribed, so whatever subscribes decides what the command does. The width, height, tile and
 * block limits are serialized but hidden from the default inspector. AuthorAllLevel is the
 * exception: it works directly on the loaded DataContainer data and writes every level of every
 * package to its own JSON text file.
 */
using UnityEngine;
using System;
using System.IO;

public class EditLevelConditions : MonoBehaviour
{
    [HideInInspector]
    public string author;
    [HideInInspector]
    public int levelIndex;
    [HideInInspector]
    public int levelLength;
    public bool isFake;
    [HideInInspector]
    public bool isDouble;
    public bool isRotate;
    [HideInInspector]
    public string prevPackageName;
    public string packageName;
    [HideInInspector]
    public string packageTextName;
    public string portingPackage;
    public string porting;

    /// <summary>
    /// Level indices passed through these actions are 1-based; the scene handler subtracts one
    /// before indexing a package's level array, and OnChangeLevel carries two such indices.
    /// </summary>
    public Action<int> OnLevelLoad;
    public Action<int> OnDeleteLevel;
    public Action<int, int> OnChangeLevel;
    public Action<int> OnGeneratorLevel;
    public Action<int> OnAddGeneratorLevel;
    public Action<int> OnShuppleIndex;
    public Action OnOverlapCheck;
    public Action OnBackUp;
    public Action OnSortNumber;
    public Action OnTwoOverlapPackage;
    public Action OnPackageOverlapBlockCheck;
    public Action OnPorting;

    public int fakeCount = 1;
    public int levelCount = 1;

    [HideInInspector]
    [SerializeField]
    public int widthMin = 5;
    [HideInInspector]
    [SerializeField]
    public int widthMax = 5;
    [HideInInspector]
    [SerializeField]
    public int heightMin = 5;
    [HideInInspector]
    [SerializeField]
    public int heightMax = 5;
    [HideInInspector]
    [SerializeField]
    public int minBlockTile = 4;
    [HideInInspector]
    [SerializeField]
    public int maxBlockTile = 6;
    [HideInInspector]
    [SerializeField]
    public int blockCount = 6;
    [HideInInspector]
    [SerializeField]
    public int overlapBlockCount = 999;

    public void LoadLevel(int index)
    {
        // The null check makes a command do nothing when no handler is subscribed, for example
        // before the edit scene has been entered, instead of throwing.
        if (OnLevelLoad != null)
        {
            OnLevelLoad(index);
        }
    }
    public void ChangeLevel(int index, int index2)
    {
        if (OnChangeLevel != null)
        {
            OnChangeLevel(index, index2);
        }
    }

    public void DeleteLevel(int index)
    {
        if (OnDeleteLevel != null)
        {
            OnDeleteLevel(index);
        }
    }
    public void ShuppleIndex(int index)
    {
        if (OnShuppleIndex != null)
        {
            OnShuppleIndex(index);
        }
    }

    public void AuthorAllLevel()
    {
        // PlayerPrefs returns an empty string when the DataSet key is unset, so MASTER is the
        // fallback data set folder.
        string packDir = PlayerPrefs.GetString("DataSet");
        if (packDir == string.Empty)
        {
            packDir = "MASTER";
        }
        // Each package writes all of its levels, and empty packages still get a folder.
        int packageLength = DataContainer<Data.Root>.Data.packages.Length;

        for (int i = 0; i < DataContainer<Data.Root>.Data.packages.Length; i++)
        {
            string packageName = DataContainer<Data.Root>.Data.packages[i].name;
            packageName = packageName.Replace("_", string.Empty);
            // Example: package index 3 named Sea_Side in data set MASTER goes to
            // Assets/Data/text/MASTER/000_NORMAL/003_SeaSide. Underscores are stripped from the
            // name and the index is zero-padded to three digits.
            string packageDir = "Assets/Data/text/" + packDir + "/000_NORMAL/" + i.ToString("D3") + "_" + packageName;
            Data.Level[] levels = DataContainer<Data.Root>.Data.packages[i].levels;
            if (!Directory.Exists(packageDir))
            {
                Directory.CreateDirectory(packageDir);
            }
            for (int j = 0; j < levels.Length; j++)
            {
                // File names are 1-based, so the first level of a package is 1.txt, and existing
                // files with those names are overwritten.
                string levelFile = packageDir + "/" + (j + 1).ToString() + ".txt";
                // Creating and immediately closing the stream leaves an empty file, which
                // WriteAllText then fills with the level's JSON.
                using (Stream s = File.Create(levelFile))
                { }

                string txt = JsonUtility.ToJson(levels[j]);
                File.WriteAllText(levelFile, txt);
            }
        }
    }

    public void GeneratorLevel(int index)
    {
        if (OnGeneratorLevel != null)
        {
            OnGeneratorLevel(index);
        }
    }

    public void AddGeneratorLevel(int index)
    {
        if (OnAddGeneratorLevel != null)
        {
            OnAddGeneratorLevel(index);
        }
    }

    public void OverlapCheck()
    {
        if (OnOverlapCheck != null)
        {
            OnOverlapCheck();
        }
    }

    public void SortNumber()
    {
        if (OnSortNumber != null)
        {
            OnSortNumber();
        }
    }


    public void TwoOverlapPackage()
    {
        if (OnTwoOverlapPackage != null)
        {
            OnTwoOverlapPackage();
        }
    }

    public void PackageOverlapBlockCheck()
    {
        if (OnPackageOverlapBlockCheck != null)
        {
            OnPackageOverlapBlockCheck();
        }
    }

    public void Porting()
    {
        if (OnPorting != null)
        {
            OnPorting();
        }
    }
}
