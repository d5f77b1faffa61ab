/*
 * Runs a three-round, real-time puzzle race against one opponent through MyMatch. ReadyGame builds
 * the local player's info. The master picks one random level from each of the three multiplayer
 * packages and passes the indexes to MyMatch.Ready. A non-master receives those indexes in
 * OnReady, checks them and resolves them to the same levels. During play, every board change is
 * sent as a PlayPacket that drives the opponent's minimap, and every local clear sends a
 * ClearPacket and loads the next round. After the third clear the game ends locally and
 * MyMatch.Fin is sent. OnFin, OnClose and application pause cover the other ways a game can end.
 * The result popup can lead to a rematch, which goes back into ReadyGame.
 */
using UnityEngine;
using PriveLio;
using PriveLio.MultiPlayer;
using Diagnostics = PriveLio.Diagnostics;
using System.Collections.Generic;
using System;

public class MultiPlaySceneHandler : MonoBehaviour, IGameScene, IHandlerBase
{
    /// <summary>
    /// Player info exchanged at Ready time. The opponent's copy is read from user.userData in
    /// OnReady and is also passed to the result and ready popups.
    /// </summary>
    [Serializable]
    public class MatchUser
    {
        public string name;
        public string countryCode;
        public int win;
        public int lose;
    }

    [Serializable]
    public class PlayPacket
    {
        public List<int> boardInfos = new List<int>();
    }

    [Serializable]
    public class ClearPacket
    {
        public bool success;
        public int currentLevelCount;
    }

    [SerializeField]
    private Camera cam;

    [SerializeField]
    private GameObject curtain;

    [SerializeField]
    private PuzzleCtrl puzzleCtrl;

    [SerializeField]
    private MiniMapCtrl miniMapCtrl;

    [SerializeField]
    private ScoreBoardCtrl scoreCtrl;

    [SerializeField]
    private GameObject btnBottom;

    [SerializeField]
    private GameObject bottom;

	[SerializeField]
	private GameObject bottomDown;

	[SerializeField]
	private GameObject topDown;

	[SerializeField]
	private GameObject bottomUp;

    [SerializeField]
    private GameObject messageBox;

    [SerializeField]
    private tk2dTextMesh messageText;

    /// <summary>
    /// The number of rounds. SelectLevelIndexes, SelectLevelDatas and the round-end check in
    /// OnClear hard-code three rounds to match it.
    /// </summary>
    public const int TOTAL_COUNT = 3;
    /// <summary>
    /// Rounds cleared by the local player, which is also the index into levelDatas of the round
    /// being played.
    /// </summary>
    private int currentLevelCount;
    private int oppCurrentLevelCount;
    private MatchUser me;
    private MatchUser opp;
    private bool isGameEnd;
    private bool isNewMatch;

    private int[] levelIndexes = new int[TOTAL_COUNT];
    private Data.Level[] levelDatas = new Data.Level[TOTAL_COUNT];

    /// <summary>
    /// Grows by the frame delta in Update and is reset to 0 after each clear, so it measures the
    /// current round only.
    /// </summary>
    private float playTime;
    private float totalPlayTime;
    private float[] roundPlayTime = new float[TOTAL_COUNT];

    /// <summary>
    /// Set when the local side sent Fin first. OnFin reads it to tell whether the game has already
    /// ended here.
    /// </summary>
    private bool isSendFin;

    void OnEnable()
    {
        puzzleCtrl.onPuzzleClear += OnClear;
        // puzzleCtrl queries this delegate; it returns true while the message box is visible.
        puzzleCtrl.inputCancle = BoardInputCancle;
    }

    void OnDisable()
    {
        puzzleCtrl.onPuzzleClear -= OnClear;
        puzzleCtrl.inputCancle = null;
    }

    void Update()
    {
        playTime += UnityEngine.Time.deltaTime;
    }

    public void DoDataExchange()
    {
    }

    public void OnEnterScene(object param)
    {
        // Clears any scene lock left from earlier, so popups and scene changes in this scene are
        // not blocked.
        if (Scene.IsLocked)
        {
            Scene.Unlock();
        }

        messageBox.SetActive(false);

        Director.Instance.bgmName = "bg_play";
        Director.Instance.BGMSetting(false);

        Context.AdManager.Stop();

        // Each subscription here is undone in OnLeaveScene. Without that, the match events would
        // keep calling this handler after the scene closes.
        MyMatch.OnSend += OnSend;
        MyMatch.OnRecv += OnRecv;
        MyMatch.OnFin += OnFin;
        MyMatch.OnClose += OnClose;

        puzzleCtrl.onChangeBoard += OnChangeBoard;

        ReadyGame();
    }

    public void OnLeaveScene()
    {
        Director.Instance.bgmName = "bg_title";
        Director.Instance.BGMSetting(false);

        bool isPurchasedItem = false;

        // The leave-scene ad is skipped only when UncleBill.IsRich is true.
        isPurchasedItem = PriveLio.Store.UncleBill.IsRich;

        if (isPurchasedItem == false)
        {
            Context.AdManager.Run(AdManager.PlaceType.MultiPlay.NativeTimingPlace);
        }

        MyMatch.OnSend -= OnSend;
        MyMatch.OnRecv -= OnRecv;
        MyMatch.OnFin -= OnFin;
        MyMatch.OnClose -= OnClose;

        puzzleCtrl.onChangeBoard -= OnChangeBoard;
        miniMapCtrl.RemoveBoard();
        puzzleCtrl.RemoveBoard();
        scoreCtrl.ResetBoard();

        if (MyMatch.IsOpen)
        {
            MyMatch.Close(false);
        }
    }

    /// <summary>
    /// Sets the shared coordinate data for the current round's level. It is called before each
    /// puzzleCtrl.LoadLevel so the board is laid out with that level's size.
    /// </summary>
    void InitMapInfo()
    {
        float tempUnitSize = 1.45f;
        BlockCoordinate.coordinate.sizeX = tempUnitSize;
        // The cell height is the cell width scaled by 0.866, giving 1.45 × 0.866 ≈ 1.256.
        BlockCoordinate.coordinate.sizeY = tempUnitSize * 0.866f;

        BlockCoordinate.coordinate.width = levelDatas[currentLevelCount].width;
        BlockCoordinate.coordinate.height = levelDatas[currentLevelCount].height;
        
        bottom.transform.localPosition = new Vector3(bottom.transform.localPosition.x, bottomDown.transform.parent.localPosition.y + bottomDown.transform.localPosition.y, bottom.transform.localPosition.z);
        // Example: a topDown Y of 10, a bottomUp parent Y of −4 and a bottomUp local Y of 0.5 sum
        // to 6.5, and 6.5 / 5.5 ≈ 1.18 becomes the puzzle's Y.
        float puzzlePosY = (topDown.transform.localPosition.y + bottomUp.transform.parent.localPosition.y + bottomUp.transform.localPosition.y) / 5.5f;
        puzzleCtrl.transform.localPosition = new Vector3(puzzleCtrl.transform.localPosition.x, puzzlePosY, puzzleCtrl.transform.localPosition.z);
    }

    void OnApplicationPause(bool _pause)
    {
        // During play, a pause sets a recover point and closes the match, and a resume shows a
        // loss. After the game has ended, the loss popup is shown only if no result popup is open;
        // otherwise that popup is told of the disconnect.
        if (isGameEnd == false)
        {
            if (_pause == true)
            {
                Platform.SetRecoverPoint("MultiPlayPause");
                MyMatch.Close(false);
            }
            else
            {
                messageBox.SetActive(false);
                EndGame(false, me, opp, false, "You have lost connection.");
            }
        }
        else if (Scene.IsPopupOpen("MultiPlayResultPopup") == false)
        {
            messageBox.SetActive(false);
            EndGame(false, me, opp, false, "You have lost connection.");
        }
        else
        {
            Scene.SendMessage<MultiPlayResultPopupHandler>("OnMeDisConnected");
        }
    }

    void OnClear(float _playTime, int _moveCount)
    {
        // A clear only counts while the network is reachable; otherwise it ends the game as a
        // loss.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            BMSoundHelper.Play("se_clearpopup");

            ClearPacket packet = new ClearPacket();
            packet.success = true;
            // The count is sent before it is incremented, matching the +1 the receiver applies in
            // OnRecv.
            packet.currentLevelCount = currentLevelCount;
            MyMatch.Send(packet);

            currentLevelCount++;
            scoreCtrl.UpdateTrophy(currentLevelCount, oppCurrentLevelCount);

            totalPlayTime += playTime;

            // Clamps the round slot. A count of 1 writes roundPlayTime[0] and a count of 3 writes
            // [2]; any larger count is clamped to 3 and also writes [2].
            int rIndex = currentLevelCount <= TOTAL_COUNT ? currentLevelCount : TOTAL_COUNT;
            roundPlayTime[rIndex - 1] = playTime;
            playTime = 0;

			// A count of 3 means every round is cleared. A tie counts as a win because only
			// currentLevelCount < oppCurrentLevelCount gives a loss.
			if(currentLevelCount > 2)
			{
                Diagnostics.Debugger.Log(">>>>>>>>>>>>>>>>Send Fin>>>>>>>>>>>>");

                bool isEndGameWin = currentLevelCount < oppCurrentLevelCount ? false : true;
                EndGame(isEndGameWin, me, opp, true);

				// Set before Fin is sent, so a later OnFin only clears the flag and does not end
				// the game a second time.
				isSendFin = true;
                MyMatch.Fin(isEndGameWin);
			}
            else
            {
                InitMapInfo();
                puzzleCtrl.LoadLevel(levelDatas[currentLevelCount], false);
            }                
        }
        else
        {
            EndGame(false, me, opp, false, "You have lost connection.");
        }
    }

    void OnSend(object _msg)
    {
    }

    void OnRecv(object _msg)
    {
        var msgType = _msg.GetType();

        if (msgType == typeof(PlayPacket))
        {
            var packet = _msg as PlayPacket;
            miniMapCtrl.UpdateBoard(packet.boardInfos);
        }
        else if (msgType == typeof(ClearPacket))
        {
            var packet = _msg as ClearPacket;
            // Example: the opponent clears round 0 and sends 0. oppCurrentLevelCount becomes 1 and
            // the minimap loads levelDatas[1], the opponent's next round.
            oppCurrentLevelCount = packet.currentLevelCount + 1;
            scoreCtrl.UpdateTrophy(currentLevelCount, oppCurrentLevelCount);

            // After the opponent's third clear the count is 3, which is outside levelDatas, so the
            // minimap keeps its last board.
            if (levelDatas != null && oppCurrentLevelCount >= 0 && oppCurrentLevelCount <= 2)
            {
                miniMapCtrl.LoadLevel(levelDatas[oppCurrentLevelCount]);
            }
        }
    }

    void OnFin(object _msg)
    {
        if (isSendFin == true)
        {
            Diagnostics.Debugger.Log(">>>>>>>>>>>>>>>>OnFin>>>>>>>>>>>> win");
            isSendFin = false;
        }
        else
        {
            Diagnostics.Debugger.Log(">>>>>>>>>>>>>>>>OnFin>>>>>>>>>>>> lose");
            bool isEndGameWin = currentLevelCount < oppCurrentLevelCount ? false : true;
            EndGame(isEndGameWin, me, opp, true);
        }
    }

    /// <summary>
    /// The parameters are win, me, opp, a flag, and an optional message; the whole array is
    /// forwarded to MultiPlayResultPopup. A missing user on either side goes to the rematch-fail
    /// path instead.
    /// </summary>
    void EndGame(params object[] _param)
    {
        if (_param[1] == null || _param[2] == null)
        {
            RematchFail();
            return;
        }

        isGameEnd = true;

        // Queued only once, so repeated end signals do not stack result popups.
        if (Scene.IsPopupOpen("MultiPlayResultPopup") == false)
        {
            Scene.QueuePopup(
                "MultiPlayResultPopup",
                _param,
                (data) =>
                {
                    var result = (MultiPlayResultPopupHandler.RESULT)data;
                    if (result == MultiPlayResultPopupHandler.RESULT.REMATCH)
                    {
                        messageText.text = "Waiting...";
                        messageBox.SetActive(true);

                        // The Waiting message stays up, which blocks board input and replay, until
                        // OnReMatch hides it.
                        MyMatch.ReMatch(true, OnReMatch);
                    }
                    else if (result == MultiPlayResultPopupHandler.RESULT.CLOSE)
                    {
                        Scene.ChangeTo("IntroScene");
                    }
                }
            );
        }
    }

    void OnReMatch(bool _isReMatch)
    {
        messageBox.SetActive(false);
        Scene.Unlock();
        // A successful rematch starts the Ready flow again; a failed one returns to IntroScene.
        if (_isReMatch == true)
        {
            DWATTHelper.logEvent("SuccessReMatch", "1");
            ReadyGame();
        }
        else
        {
            Scene.ChangeTo("IntroScene");
        }
    }

    void OnClose(bool _opponent)
    {
        // The opponent's disconnect counts as a local win while playing. Once the game has ended,
        // it shows the result popup's disconnect notice or the rematch-fail popup.
        if (_opponent == true)
        {
            if (Scene.IsPopupOpen("MultiPlayResultPopup") == true)
            {
                Scene.SendMessage<MultiPlayResultPopupHandler>("OnPeersDisConnected");
            }
            else if (isGameEnd == false)
            {
                EndGame(true, me, opp, false, "Your opponent has been lost connection.");
            }
            else
            {
                messageBox.SetActive(false);
                Scene.Unlock();
                RematchFail();
            }
        }
        else
        {
            // A local disconnect counts as a loss while playing. After the game has ended, it goes
            // to the rematch-fail popup.
            if (isGameEnd == false)
            {
                EndGame(false, me, opp, false, "You have lost connection.");
            }
            else
            {
                messageBox.SetActive(false);
                Scene.Unlock();
                RematchFail();
            }
        }
    }

    void OnReady(MyMatch.User user, object obj)
    {
        // 시작시 초기화.

        if (isGameEnd == true)
        {
            isGameEnd = false;
        }

        isNewMatch = false;

        isSendFin = false;

        // A non-master gets the level indexes only here, through obj. The indexes are checked
        // against each package before use, and bad data stops the match.
        if (MyMatch.IsMaster == false)
        {
            if (levelIndexes != null)
            {
                levelIndexes = null;
            }
            if (levelDatas != null)
            {
                levelDatas = null;
            }

            levelIndexes = obj as int[];
            if (AreLevelIndexesInRange(levelIndexes) == false)
            {
                Diagnostics.Debugger.Log(">>>>>>>>>>>>>Received level indexes are invalid");
                RematchFail();
                return;
            }
            levelDatas = SelectLevelDatas();
        }

        // 랜덤으로 선정된 맵을 적용.
        opp = user.userData as MatchUser;
        scoreCtrl.SetOpponentInfo(opp);
        InitMapInfo();
        puzzleCtrl.LoadLevel(levelDatas[currentLevelCount], false);
        miniMapCtrl.LoadLevel(levelDatas[currentLevelCount]);
        scoreCtrl.UpdateTrophy(currentLevelCount, oppCurrentLevelCount);

        messageBox.SetActive(false);
        Scene.QueuePopup("MultiPlayReadyPopup", new object[] { me, opp });
    }

    void ReadyGame()
    {
        if (roundPlayTime == null)
        {
            roundPlayTime = new float[TOTAL_COUNT];
        }

        for (int i = 0; i < roundPlayTime.Length; i++)
        {
            roundPlayTime[i] = 0;
        }

        // Resets every value for each round and each side so a rematch starts clean.
        playTime = 0;
        totalPlayTime = 0;

        // 플레이 할 때 참여하는 유저 정보 .
        me = null;
        opp = null;
        currentLevelCount = 0;
        oppCurrentLevelCount = 0;

        // me.
        me = new MatchUser();
        // Each Play Games object the name lookup needs is checked in turn; a missing one ends in
        // RematchFail.
        if (GooglePlayGames.PlayGamesPlatform.Instance.localUser == null)
        {
            Diagnostics.Debugger.Log(">>>>>>>>>>>>>PlayGamesPlatform.Instance.localUser is null");
            RematchFail();
            return;
        }

        if (GooglePlayGames.PlayGamesPlatform.Instance.RealTime == null)
        {
            Diagnostics.Debugger.Log(">>>>>>>>>>>>>PlayGamesPlatform.Instance.RealTime is null");
            RematchFail();
            return;
        }

        if (GooglePlayGames.PlayGamesPlatform.Instance.RealTime.GetSelf() == null)
        {
            Diagnostics.Debugger.Log(">>>>>>>>>>>>>PlayGamesPlatform.Instance.RealTime.GetSelf() is null");
            RematchFail();
            return;
        }

        if (GooglePlayGames.PlayGamesPlatform.Instance.localUser.authenticated)
        {
            me.name = GooglePlayGames.PlayGamesPlatform.Instance.RealTime.GetSelf().DisplayName;
        }
        else
        {
            me.name = "unknown";
        }

        // Names longer than 7 characters are shortened, so "ABCDEFGHIJ" becomes "ABCDEFG...".
        if (me.name.Length > 7)
        {
            me.name = me.name.Substring(0, 7) + "...";
        }
        else
        {
            me.name = me.name;
        }

        me.countryCode = NativeInterface.GetCurrentLocaleID();

        me.win = DataContainer<Data.Root>.Data.userdata.record.multiPlayWinCount;
        me.lose = DataContainer<Data.Root>.Data.userdata.record.multiPlayLoseCount;

        scoreCtrl.SetPlayerInfo(me);

        messageText.text = "Waiting...";
        messageBox.SetActive(true);
		// The master chooses the levels and sends the indexes with Ready. The other side sends 0
		// and resolves the levels once OnReady brings the indexes.
		if (MyMatch.IsMaster == true)
        {
            if (levelIndexes != null)
            {
                levelIndexes = null;
            }
            if (levelDatas != null)
            {
                levelDatas = null;
            }

            levelIndexes = SelectLevelIndexes();
            levelDatas = SelectLevelDatas();

            MyMatch.Ready(me, levelIndexes, OnReady);
        }
        else
        {
            MyMatch.Ready(me, 0, OnReady);
        }
    }

    int[] SelectLevelIndexes()
    {
        // Random.Range with int bounds excludes the maximum, so each index falls in 0 to
        // levels.Length − 1 of multiplayer packages 0, 1 and 2.
        int[] _levelIndexes = new int[TOTAL_COUNT];

        _levelIndexes[0] = UnityEngine.Random.Range(0, DataContainer<Data.Root>.Data.multipackages[0].levels.Length);
        _levelIndexes[1] = UnityEngine.Random.Range(0, DataContainer<Data.Root>.Data.multipackages[1].levels.Length);
        _levelIndexes[2] = UnityEngine.Random.Range(0, DataContainer<Data.Root>.Data.multipackages[2].levels.Length);

        return _levelIndexes;
    }

    private bool AreLevelIndexesInRange(int[] _levelIndexes)
    {
        // Returns false for null input, fewer than three entries, or any index outside its
        // package's level list.
        if (_levelIndexes == null || _levelIndexes.Length < TOTAL_COUNT)
        {
            return false;
        }

        for (int i = 0; i < TOTAL_COUNT; i++)
        {
            if (_levelIndexes[i] < 0 || _levelIndexes[i] >= DataContainer<Data.Root>.Data.multipackages[i].levels.Length)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Reads the levelIndexes field, so that field must be assigned before this is called.
    /// </summary>
    Data.Level[] SelectLevelDatas()
    {
        Data.Level[] _levelDatas = new Data.Level[TOTAL_COUNT];

        _levelDatas[0] = DataContainer<Data.Root>.Data.multipackages[0].levels[levelIndexes[0]];
        _levelDatas[1] = DataContainer<Data.Root>.Data.multipackages[1].levels[levelIndexes[1]];
        _levelDatas[2] = DataContainer<Data.Root>.Data.multipackages[2].levels[levelIndexes[2]];

        return _levelDatas;
    }

    /// <summary>
    /// Sent on every board change and after a replay, so the opponent's minimap follows the local
    /// board.
    /// </summary>
    void OnChangeBoard()
    {
        PlayPacket packet = new PlayPacket();
        for (int i = 0; i < puzzleCtrl.BoardInfos.Count; i++)
        {
            packet.boardInfos.Add(puzzleCtrl.BoardInfos[i].index);
        }

        MyMatch.Send(packet);
    }

    void RematchFail()
    {
        // Shown only when neither the result popup nor the fail popup is open. Dismissing it
        // always returns to IntroScene.
        if (Scene.IsPopupOpen("MultiPlayResultPopup") == false)
        {
            if (Scene.IsPopupOpen("MultiPlayRematchFailPopup") == false)
            {
                Scene.QueuePopup(
                    "MultiPlayRematchFailPopup",
                    null,
                    (data) =>
                    {
                        Scene.ChangeTo("IntroScene");
                    });
            }
        }
    }

    void ExitPopup()
    {
        Scene.QueuePopup(
            "MultiPlayExitPopup",
            null,
            (data) =>
            {
                if ((bool)data)
                {
                    // OnClose is unsubscribed before the match is closed, so any close event
                    // raised from here on does not reach OnClose.
                    MyMatch.OnClose -= OnClose;
                    MyMatch.Close(false);
                    // The scene changes to IntroScene only when neither the result popup nor the
                    // fail popup is open.
                    if (Scene.IsPopupOpen("MultiPlayResultPopup") == false
                        && Scene.IsPopupOpen("MultiPlayRematchFailPopup") == false)
                    {
                        Scene.ChangeTo("IntroScene");
                    }
                }
            }
        );
    }

    private bool BoardInputCancle()
    {
        return messageBox.activeSelf;
    }

    void OnClickBack()
    {
        BMSoundHelper.Play("se_btnclick");

        ExitPopup();
    }

    void OnEscape()
    {
        ExitPopup();
    }

    void OnClickReplay()
    {
        // Replay is ignored while the message box is visible.
        if (messageBox.activeSelf == true)
        {
            return;
        }
        puzzleCtrl.UseReply();
        OnChangeBoard();
    }

}
