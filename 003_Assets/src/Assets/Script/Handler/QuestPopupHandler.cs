using UnityEngine;
using System.Collections.Generic;

using System.Security.Cryptography;
using System.IO;

using System;

using Holoville.HOTween;

using PriveLio;
using PriveLio.Context;
using PriveLio.Diagnostics;
using PriveLio.Json;


using BMCommon;


public class QuestPopupHandler : MonoBehaviour, IPopupWnd, IScrollLevel, IHandlerBase, IScrollPage
{
    [SerializeField]    private tk2dCamera cam;
    [SerializeField]    private GameObject curtain;

	public tk2dUIScrollableArea pageArea;
	public GameObject pageContents;

	public GameObject topMask;
	public GameObject bottomMask;
	public GameObject topShadowLimit;
	public GameObject bottomShadowLimit;
	public GameObject bottom;

	public tk2dTextMesh questCount;
	[SerializeField] private GameObject onGetAll, offGetAll;

	float originalwidgetInterval = 4;
	float widgetInterval = 4;

	List<GameObject> widgets = new List<GameObject>();
    List<QuestCompleteWidgetHandler> completeWidget = new List<QuestCompleteWidgetHandler>(); 

	#region IWidgetHandler
	public void DoDataExchange()
	{
		QuestReporter.TouchQuest();

		foreach (GameObject w in widgets)
			Destroy(w.gameObject);
		widgets.Clear();
        completeWidget.Clear();

		{
			int visibleQuestCount = 0;
			for (int qdx = 0; qdx < Root.Data.quests.Length; qdx++)
			{
				if (Root.Data.quests[qdx].updateNumber > PlannerBuild.Instance.updateNumber) 
					continue;
				visibleQuestCount++;
			}

			questCount.text = string.Format("{0}/{1}", Root.Data.QuestClearCount(), visibleQuestCount);

			BlockBannerAnchor.SetBottomPosition(bottomMask, bottom);
			widgetInterval = BlockBannerAnchor.GetWidgetInterval(topMask, bottomMask, originalwidgetInterval);

			CreateQuestList();
		}

	}
	#endregion
	
	#region IPopupWnd implementation
	public void OnEnterPopup(object param)
	{
		if(BMPlatform.storeType != PlatformContext.StoreType.AmazonStore &&
		   CrossPromotionManager.Instance.state == CP_State.SHOW && CrossPromotionManager.Instance.mode == CP_Mode.LINEUP)
		{
			CrossPromotionManager.Instance.Hide();
		}
	}
	
	public void OnLeavePopup()
	{
	}
	#endregion

	#region IScrollPage

	public void OnChangedPage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex)
	{
		Debugger.Assert(scrollPage != null, "QuestSceneHandler OnChangedPage");
		Debugger.Assert(page != null, "QuestSceneHandler OnChangedPage");
	}

	public void OnUpdatePage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex)
	{
		Debugger.Assert(scrollPage != null, "QuestSceneHandler OnUpdatePage");
		Debugger.Assert(page != null, "QuestSceneHandler OnUpdatePage");
	}

	public void OnUpdateLevel(tk2dUIScrollPage scrollPage, GameObject level, int pageIndex, int levelIndex, out bool enable)
	{
		Debugger.Assert(scrollPage != null, "QuestSceneHandler OnUpdateLevel");
		Debugger.Assert(level != null, "QuestSceneHandler OnUpdateLevel");

		enable = false;
	}


	#endregion

	bool CreateQuestList()
	{
		Vector3 position = Vector3.zero;
		Vector3 topMaskLocalPosition = topMask.transform.localPosition;

		position.y = topMaskLocalPosition.y;
		position.z = -1;
		position.y += -2;


		bool isClearedHidden = false;

		for (int qdx = 0; qdx < Root.Data.quests.Length; qdx++)
		{
			if (Root.Data.quests[qdx].updateNumber > PlannerBuild.Instance.updateNumber) 
				continue;

			if(Root.Data.quests[qdx].record.isClear && !Root.Data.quests[qdx].record.isRecive)
			{
				if(Root.Data.quests[qdx].record.isClear && !Root.Data.quests[qdx].record.isClearAnimation)
				{
					isClearedHidden = true;
				}

				var w = Widget.Create<QuestCompleteWidgetHandler>();
				w.transform.parent = pageContents.transform;
				w.transform.localPosition = position;
				position.y -= widgetInterval;
				w.transform.localScale = Vector3.one;
				w.gameObject.name = string.Format("{0:D3}.{1}", qdx, w.gameObject.name);
				
				w.SetData(Root.Data.quests[qdx], this.gameObject);
				
				widgets.Add(w.gameObject);
                completeWidget.Add(w);
			}
		}

        if (completeWidget.Count > 0)
        {
            onGetAll.SetActive(true);
            offGetAll.SetActive(false);
        }
        else
        {
            onGetAll.SetActive(false);
            offGetAll.SetActive(true);
        }

		// 진행중들의 경우에 다음 조건에 따라 정렬 한다.
		// 0 히든
		// 1 진행률 0%
		// 2 그 외
		
		for (int qdx = 0; qdx < Root.Data.quests.Length; qdx++)
		{
			if (Root.Data.quests[qdx].updateNumber > PlannerBuild.Instance.updateNumber) 
				continue;

			if(!Root.Data.quests[qdx].record.isClear && !Root.Data.quests[qdx].record.isRecive && GetSortIndex(Root.Data.quests[qdx]) == 2)
			{
				var w = Widget.Create<QuestInProcessWidgetHandler>();
				w.transform.parent = pageContents.transform;
				w.transform.localPosition = position;
				position.y -= widgetInterval;
				w.transform.localScale = Vector3.one;
				w.gameObject.name = string.Format("{0:D3}.{1}", qdx, w.gameObject.name);

				w.SetData(Root.Data.quests[qdx], this.gameObject);
				
				widgets.Add(w.gameObject);
			}
		}

		for (int qdx = 0; qdx < Root.Data.quests.Length; qdx++)
		{
			if (Root.Data.quests[qdx].updateNumber > PlannerBuild.Instance.updateNumber) 
				continue;

			if(!Root.Data.quests[qdx].record.isClear && !Root.Data.quests[qdx].record.isRecive && GetSortIndex(Root.Data.quests[qdx]) == 1)
			{
				var w = Widget.Create<QuestNonCompleteWidgetHandler>();
				w.transform.parent = pageContents.transform;
				w.transform.localPosition = position;
				position.y -= widgetInterval;
				w.transform.localScale = Vector3.one;
				w.gameObject.name = string.Format("{0:D3}.{1}", qdx, w.gameObject.name);
				
				w.SetData(Root.Data.quests[qdx], this.gameObject);
				
				widgets.Add(w.gameObject);
			}
		}

		for (int qdx = 0; qdx < Root.Data.quests.Length; qdx++)
		{
			if (Root.Data.quests[qdx].updateNumber > PlannerBuild.Instance.updateNumber) 
				continue;

			if(!Root.Data.quests[qdx].record.isClear && !Root.Data.quests[qdx].record.isRecive && GetSortIndex(Root.Data.quests[qdx]) == 0)
			{
				var w = Widget.Create<QuestNonCompleteWidgetHandler>();
				w.transform.parent = pageContents.transform;
				w.transform.localPosition = position;
				position.y -= widgetInterval;
				w.transform.localScale = Vector3.one;
				w.gameObject.name = string.Format("{0:D3}.{1}", qdx, w.gameObject.name);
				
				w.SetData(Root.Data.quests[qdx], this.gameObject);
				
				widgets.Add(w.gameObject);
			}
		}

		for (int qdx = 0; qdx < Root.Data.quests.Length; qdx++)
		{
			if (Root.Data.quests[qdx].updateNumber > PlannerBuild.Instance.updateNumber) 
				continue;

			if(Root.Data.quests[qdx].record.isClear && Root.Data.quests[qdx].record.isRecive)
			{
				var w = Widget.Create<QuestFinishWidgetHandler>();
				w.transform.parent = pageContents.transform;
				w.transform.localPosition = position;
				position.y -= widgetInterval;
				w.transform.localScale = Vector3.one;
				w.gameObject.name = string.Format("{0:D3}.{1}", qdx, w.gameObject.name);
				
				w.SetData(Root.Data.quests[qdx]);

				widgets.Add(w.gameObject);
			}
		}

		Bounds bounds = new Bounds(pageContents.transform.position, Vector3.zero);
		for (int wdx = 0; wdx < widgets.Count; wdx++)
		{
			bounds.Encapsulate(widgets[wdx].GetComponent<Renderer>().bounds);
		}

		pageArea.ContentLength = bounds.size.y + 1.5f;
		pageArea.VisibleAreaLength = Mathf.Abs(topMask.transform.localPosition.y) + Mathf.Abs(bottomMask.transform.localPosition.y);
		if (isClearedHidden == true)
		{
			pageArea.Value = 0;
		}

		return true;
	}

	private int GetSortIndex(Data.Quest quest)
	{
		// 숨겨진 퀘스트의 경우
		if(quest.desc.Equals("Hidden quest"))
		{
			return 0;
		}

		string[] splitDesc = QuestReporter.QuestSuccessRate(quest).Split(new char[] {'/'});


		// 질문1 : ####/### 모양이냐?
		if(splitDesc.Length < 1)
		{
			return 1;
		}

		// 질문2 : 앞의 값이 숫자냐?
		int succCount = 0;
		bool result = System.Int32.TryParse(splitDesc[0], out succCount);
		if(result == false)
		{
			return 1;
		}

		// 질문3 : 0이 아니냐?
		if(succCount == 0)
		{
			return 1;
		}

		return 2;
	}

	void OnClick_Form_back()
	{
		BMSoundHelper.Play("se_btnclick", false, 1.0f);

		// 팝업을 닫으면서 화면 효과 
		BlockPopupTransition.PopupAnimation(()=>
		{
			Scene.ClosePopup("QuestPopup");
		});
	}

	void OnClickGetAll()
	{
        if (completeWidget.Count <= 0)
        {
            return;
        }

		BMSoundHelper.Play("se_btnclick", false, 1.0f);

		object param = new object[] {"all", completeWidget.ToArray()};
		Scene.ShowPopup("QuestCompletePopup", param, (obj) => 
		                {
			DoDataExchange();
		});
	}

	public void OnClickCompleteQuest(QuestCompleteWidgetHandler quest)
	{
		Debugger.Assert(quest != null, "QuestSceneHandler OnClickQuest");

		BMSoundHelper.Play("se_btnclick", false, 1.0f);

		object param = new object[] {"self", quest.data};
		Scene.ShowPopup("QuestCompletePopup", param, (obj) => 
		                {
			DoDataExchange();
		});
	}

	public void OnClickNonCompleteQuest(QuestNonCompleteWidgetHandler quest)
	{
		Debugger.Assert(quest != null, "QuestSceneHandler OnClickQuest");
		BMSoundHelper.Play("se_btnclick", false, 1.0f);

		Scene.ShowPopup("QuestNonCompletePopup", quest.data, (isDirect) => 
		                {
			if((bool)isDirect == true)
			{
				string[] splitAction = quest.data.action.Split(new char[] {','});
				if(splitAction[0].Equals("Popup"))
				{
					if(splitAction[1].Equals("TutorialPopup"))
					{
						BlockPopupTransition.PopupAnimation(()=>
						{
							Scene.ShowPopup("TutorialPopup", false, (obj) =>
							     {
								DoDataExchange();
							});					
						});
					}
					else
					{
						Scene.ShowPopup(splitAction[1], null, (obj) =>
						                {
							DoDataExchange();
						});
					}
				}
				else if(splitAction[0].Equals("Scene"))
				{
					if(splitAction[1].Equals("LevelScene"))
					{
						int index = System.Array.FindIndex(Root.Data.packages, (package) =>
						                                   {
							return package.name.Equals(splitAction[2].Trim());
						});
						Debugger.Assert(index >= 0, "QuestPopupHandler action is invalid : " + 
						                                 splitAction[0] + "," + splitAction[1] + "," + splitAction[2]);
						index = index >= 0 ? index : 0;
						Root.Data.currentPackage = Root.Data.packages[index];
					}

					BlockPopupTransition.PopupAnimation(()=>
					{
						// 열려있는 모든 팝업을 닫습니다
						while (Scene.IsPopupOpen())
						{
							Scene.ClosePopup(Scene.CurrentPopup().name);
						}

						Scene.TransitionName = "Delay";
						Scene.SceneChangeTime = 0;
						Scene.ChangeTo(splitAction[1]);
						Scene.TransitionName = "HexagonSpotlight";
						Scene.SceneChangeTime = 1.0f;
					});

				}
				else if(splitAction[0].Equals("GooglePlay"))
				{	
#if UNITY_IPHONE
					bool isAndroid = false;
#else
					bool isAndroid = true;
#endif

					BlockPopupTransition.PopupAnimation(()=>
					{
						// 열려있는 모든 팝업을 닫습니다
						while (Scene.IsPopupOpen())
						{
							Scene.ClosePopup(Scene.CurrentPopup().name);
						}

						Scene.TransitionName = "Delay";
						Scene.SceneChangeTime = 0;
						Scene.ChangeTo("IntroScene");
						Scene.TransitionName = "HexagonSpotlight";
						Scene.SceneChangeTime = 1.0f;

						if(isAndroid == true)
						{
							Scene.ShowPopup("GooglePlayPopup");
						}
					});
				}
			}
		});
	}

	void OnEscape ()
	{
		// 팝업을 닫으면서 화면 효과 
		BlockPopupTransition.PopupAnimation(()=>
		{
			Scene.ClosePopup("QuestPopup");
		});
	}
}
