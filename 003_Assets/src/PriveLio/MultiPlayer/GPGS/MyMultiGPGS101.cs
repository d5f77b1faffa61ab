namespace PriveLio.MultiPlayer.GPGS
{
#if UNITY_ANDROID
using System;
	using System.Collections.Generic;

	using GooglePlayGames;
	using GooglePlayGames.BasicApi;
	using GooglePlayGames.BasicApi.Multiplayer;

	public class MyMultiGPGS101 : MyMatchImplBase, RealTimeMultiplayerListener
	{
		private int gameVariant;

		public MyMultiGPGS101()
			: base()
		{
		}

        protected override void OpenImpl(int _gameVariant, Action<bool> callback)
		{
			if(GooglePlayGames.PlayGamesPlatform.Instance.RealTime.IsRoomConnected()) {
				GooglePlayGames.PlayGamesPlatform.Instance.RealTime.LeaveRoom();
			}

			showingWaitingRoom = false;
			GooglePlayGames.PlayGamesPlatform.Instance.RealTime.CreateQuickGame(1, 1, (uint)_gameVariant, this);
		}

		protected override void CloseImpl(bool opponent)
		{
			Diagnostics.Debugger.Log("MatchGPGS101.CloseImpl called");

            GooglePlayGames.PlayGamesPlatform.Instance.RealTime.LeaveRoom();
		}

		protected override void SendInternalImpl(byte cmd, object msg)
		{
			GooglePlayGames.PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, MyMatchImplBase.ObjectToByteArray(cmd, msg));
		}

		private void OnAuthenticated(bool success)
		{
			Diagnostics.Debugger.Log("MatchGPGS101.OnAuthenticated : " + success);

			Diagnostics.Debugger.Assert(MyMatchImplBase.State == MyMatchImplBase.STATE.OPEN,
				"MatchGPGS101.OnAuthenticated state:" + MyMatchImplBase.State);
			if(success) {
				GooglePlayGames.PlayGamesPlatform.Instance.RealTime.CreateQuickGame(1, 1, (uint)gameVariant, this);
			} else {
				OnOpenInternal(success);
			}
		}
		
		private bool showingWaitingRoom;
		public void OnRoomSetupProgress(float percent)
		{
			Diagnostics.Debugger.Log("MatchGPGS101.OnRoomSetupProgress : " + percent);
			if(showingWaitingRoom == false) {
				showingWaitingRoom = true;
				GooglePlayGames.PlayGamesPlatform.Instance.RealTime.ShowWaitingRoomUI();
			}
		}

		public void OnRoomConnected(bool success)
		{
			Diagnostics.Debugger.Log("MatchGPGS101.OnRoomConnected : " + success);

			if(MyMatchImplBase.State != MyMatchImplBase.STATE.OPEN) {
				 //this means request already failed by timeout
				return;
			}

			if(success) {
				IList<Participant> participants = GooglePlayGames.PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();

				MyMatch.Me = new MyMatch.User();
				MyMatch.Opponent = new MyMatch.User();

				Diagnostics.Debugger.Assert(participants.Count == 2,
					"MatchGPGS101.OnRoomConencted participant length not 2: " + participants.Count);

				if(participants[0].ParticipantId == GooglePlayGames.PlayGamesPlatform.Instance.RealTime.GetSelf().ParticipantId) {
					MyMatch.IsMaster = true;
				}
				else if(participants[1].ParticipantId == GooglePlayGames.PlayGamesPlatform.Instance.RealTime.GetSelf().ParticipantId) {
					MyMatch.IsMaster = false;
				}
				else {
					var self = GooglePlayGames.PlayGamesPlatform.Instance.RealTime.GetSelf();
					Diagnostics.Debugger.Assert(false, "MatchGPGS101.OnRoomConencted any match " 
                        + self.ParticipantId + "," + participants[0].ParticipantId + "," + participants[1].ParticipantId);
				}

				Diagnostics.Debugger.Log("MatchGPGS101.OnRoomConencted IsMaster set : " + MyMatch.IsMaster);
			}
			OnOpenInternal(success);
			
		}

		public void OnLeftRoom()
		{
			Diagnostics.Debugger.Log("MatchGPGS101.OnLeftRoom");

			if(MyMatchImplBase.State != MyMatchImplBase.STATE.NONE) {
				Platform.SafeCallback((bool b) => this.Close(b), false);
			}
           
		}

		public void OnParticipantLeft(Participant participant)
		{
			Diagnostics.Debugger.Log("MatchGPGS101.OnParticipantLeft : " + participant.DisplayName);
			Close(true);
		}

		public void OnPeersConnected(string[] participantIds)
		{
			Diagnostics.Debugger.Log("MatchGPGS101.OnPeersConnected : " + participantIds.Length);
			
		}

		public void OnPeersDisconnected(string[] participantIds)
		{
			Diagnostics.Debugger.Log("MatchGPGS101.OnPeersDisconnected : " + participantIds.Length);
			Close(true);
		}

		public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
		{
			byte cmd = data[0];
			object msg = MyMatchImplBase.ByteArrayToObject(data, 1);

			Diagnostics.Debugger.Log("MatchGPGS101.OnRealTimeMessageReceived : cmd(" + cmd + ") isReliable(" + isReliable + ") senderId("+senderId+") dateLen("+data.Length+")");

			OnRecvInternal(cmd, msg);
		}


    }
#endif
}
