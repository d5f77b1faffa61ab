using System;
using PriveLio.Diagnostics;
using Data;
using UnityEngine;

/// <summary>
/// Reconciles saved quest clear flags with the player's actual progress, once per install.
/// </summary>
public static class DataMigration
{
	/// <summary>
	/// 퀘스트 마이그레이션.
	/// </summary>
	public static void QuestMigration()
	{
		// The marker is written only after every step finishes, so an interrupted run repeats in
		// full on next launch; each step only flips flags that disagree, so repeating is harmless.
		bool questMigrationComplete = PlayerPrefs.HasKey("QuestMigration1.0.5");
		
		// Runs only while the recorded version is exactly "1.0.5".
		if (DataContainer<Data.Root>.Data.options.record.currentVersion.Equals("1.0.5") && !questMigrationComplete)
		{
			QuestClearMigration();
			QuestPackageClearMigration();
			QuestFiveStarMigration();
			
			// 총 이동 카운트
			QuestCommonMigration("move", DataContainer<Data.Root>.Data.userdata.record.allMoveCount);
			QuestCommonMigration("crown", DataContainer<Data.Root>.Data.PackageClearCount());
			QuestCommonMigration("quest", DataContainer<Data.Root>.Data.QuestClearCount());
			
			
			PlayerPrefs.SetString("QuestMigration1.0.5", "true");
			PlayerPrefs.Save ();
		}
	}
	
	static void QuestClearMigration()
	{
		for (int i=0; i<DataContainer<Data.Root>.Data.quests.Length; i++)
		{
			// 퀘스트 고치기 - Clear
			if (DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("clear"))
			{
				string[] splitCleartarget = DataContainer<Data.Root>.Data.quests[i].cleartarget.Split(',');
				
				// cleartarget holds "packageName,levelNumber", with the level number 1-based.
				int packageindex = Array.FindIndex(DataContainer<Data.Root>.Data.packages, (item) => item.name.Equals(splitCleartarget[0]));
				
				bool levelclear = DataContainer<Data.Root>.Data.packages[packageindex].levels[Convert.ToInt32(splitCleartarget[1]) - 1].record.isClear;
				bool questclear = DataContainer<Data.Root>.Data.quests[i].record.isClear;
				
				if (levelclear == true && questclear == false)
				{
					// save_assert_key marks a save in progress, its value naming the step that set
					// it; the assert fires if an earlier save never reached DeleteKey.
					Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
					PlayerPrefs.SetString("save_assert_key", "DataMigration.QuestClearMigration");
					
					PlayerPrefs.Save ();
					DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
					DataContainer<Data.Root>.Data.quests[i].SaveContext();
					
					PlayerPrefs.DeleteKey("save_assert_key");
					
					PlayerPrefs.Save ();
				}
				else if (levelclear == false && questclear == true)
				{
					// Un-clearing also resets the reward and clear-animation flags so the quest
					// reads as fully unfinished.
					DataContainer<Data.Root>.Data.quests[i].record.isClear = false;
					DataContainer<Data.Root>.Data.quests[i].record.isRecive = false;
					DataContainer<Data.Root>.Data.quests[i].record.isClearAnimation = false;
					DataContainer<Data.Root>.Data.quests[i].SaveContext();
				}
			}
		}
	}
	
	static void QuestPackageClearMigration()
	{
		for (int i=0; i<DataContainer<Data.Root>.Data.quests.Length; i++)
		{
			// 퀘스트 고치기 - Package clear
			if (DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("packageclear"))
			{
				string[] splitCleartarget = DataContainer<Data.Root>.Data.quests[i].cleartarget.Split(',');
				
				int packageindex = Array.FindIndex(DataContainer<Data.Root>.Data.packages, (item) => item.name.Equals(splitCleartarget[0]));
				
				bool packageclear = DataContainer<Data.Root>.Data.packages[packageindex].record.isClear;
				bool questclear = DataContainer<Data.Root>.Data.quests[i].record.isClear;
				
				if (packageclear == true && questclear == false)
				{
					Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
					PlayerPrefs.SetString("save_assert_key", "DataMigration.QuestPackageClearMigration");
					
					PlayerPrefs.Save ();
					DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
					DataContainer<Data.Root>.Data.quests[i].SaveContext();
					
					PlayerPrefs.DeleteKey("save_assert_key");
					
					PlayerPrefs.Save ();
				}
				else if (packageclear == false && questclear == true)
				{
					DataContainer<Data.Root>.Data.quests[i].record.isClear = false;
					DataContainer<Data.Root>.Data.quests[i].record.isRecive = false;
					DataContainer<Data.Root>.Data.quests[i].record.isClearAnimation = false;
					DataContainer<Data.Root>.Data.quests[i].SaveContext();
				}
			}
		}
	}
	
	static void QuestFiveStarMigration()
	{
		for (int i=0; i<DataContainer<Data.Root>.Data.quests.Length; i++)
		{
			// 퀘스트 고치기 - 5 Star
			if (DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("fivestar"))
			{
				// For the five-star quest, cleared state follows whether the review was opened.
				if (DataContainer<Data.Root>.Data.tutorialdata.record.isOpendReview == true && DataContainer<Data.Root>.Data.quests[i].record.isClear == false)
				{
					Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
					PlayerPrefs.SetString("save_assert_key", "DataMigration.QuestFiveStarMigration");
					
					PlayerPrefs.Save ();
					DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
					DataContainer<Data.Root>.Data.quests[i].SaveContext();
					
					PlayerPrefs.DeleteKey("save_assert_key");
					
					PlayerPrefs.Save ();
				}
				else if (DataContainer<Data.Root>.Data.tutorialdata.record.isOpendReview == false && DataContainer<Data.Root>.Data.quests[i].record.isClear == true)
				{
					DataContainer<Data.Root>.Data.quests[i].record.isClear = false;
					DataContainer<Data.Root>.Data.quests[i].record.isRecive = false;
					DataContainer<Data.Root>.Data.quests[i].record.isClearAnimation = false;
					DataContainer<Data.Root>.Data.quests[i].SaveContext();
				}
				
				// Only the first "fivestar" quest is reconciled.
				break;
			}
		}
	}
	
	/// <summary>
	/// The first cleartarget field is a threshold count: progress at or above it clears the quest,
	/// below it un-clears it. E.g. "100" with 120 moves marks it clear.
	/// </summary>
	static void QuestCommonMigration(string successMethod, int progressCount)
	{
		for (int i=0; i<DataContainer<Data.Root>.Data.quests.Length; i++)
		{
			// 퀘스트 고치기
			if (DataContainer<Data.Root>.Data.quests[i].successmethod.Equals(successMethod))
			{
				string[] splitCleartarget = DataContainer<Data.Root>.Data.quests[i].cleartarget.Split(',');
				
				if (progressCount >= Convert.ToInt32(splitCleartarget[0]) && DataContainer<Data.Root>.Data.quests[i].record.isClear == false)
				{
					Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
					PlayerPrefs.SetString("save_assert_key", "DataMigration.QuestCommonMigration");
					
					PlayerPrefs.Save ();
					DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
					DataContainer<Data.Root>.Data.quests[i].SaveContext();

					PlayerPrefs.DeleteKey("save_assert_key");
					
					PlayerPrefs.Save ();
				}
				else if (progressCount < Convert.ToInt32(splitCleartarget[0]) && DataContainer<Data.Root>.Data.quests[i].record.isClear == true)
				{
					DataContainer<Data.Root>.Data.quests[i].record.isClear = false;
					DataContainer<Data.Root>.Data.quests[i].record.isRecive = false;
					DataContainer<Data.Root>.Data.quests[i].record.isClearAnimation = false;
					DataContainer<Data.Root>.Data.quests[i].SaveContext();
				}
			}
		}
	}
}
