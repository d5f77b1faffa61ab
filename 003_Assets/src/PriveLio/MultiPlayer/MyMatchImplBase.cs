/*
 * Base state machine for a two-player match. Subclasses override OpenImpl, CloseImpl and
 * SendInternalImpl to talk to a transport, and report back through OnOpenInternal and
 * OnRecvInternal. The shared State runs NONE, OPEN, OPENED, READY, PLAY, FIN, REMATCH; it returns
 * to OPENED after a rematch and to NONE on close or failed open. Whichever comes second, the local
 * Ready or the opponent's READY packet, moves to PLAY and fires the ready callback. Only the
 * master ends a game: the other side asks with REQFIN and the master answers with FIN.
 */
namespace PriveLio.MultiPlayer
{
	using System;

	public class MyMatchImplBase
	{
		#region EVENTS
		/// <summary>
		/// Fired If a user-defined message is arrived.
		/// </summary>
		public Action<object> OnRecv;

		/// <summary>
		/// Fired If a finish packet(PACKET.FIN) is arrived.
		/// </summary>
		public Action<object> OnFin;

		/// <summary>
		/// Fired If a match is closed.
		/// (Remote connection lost, or Match.Close called)
		/// </summary>
		public Action<bool> OnClose;
		#endregion

		#region ENUM
		/// <summary>
		/// Declaration order matters: IsOpen and Ready compare with &gt;= OPENED, so every later
		/// value counts as open.
		/// </summary>
		public enum STATE
		{
			NONE,
			OPEN,
			OPENED,
			READY,
			PLAY,
			FIN,
			REMATCH
		}
		#endregion

		#region STATE

		/// <summary>
		/// Static, so it is shared by every instance, and switching implementations through
		/// MyMatch.SetActive does not reset it.
		/// </summary>
		static private STATE state;
		public static STATE State
		{
			get { return state; }
			// Setter is private and logs each transition; Close writes the field directly, so that
			// transition is not logged.
			private set
			{
				UnityEngine.Debug.Log("Match101.Set state called : " + state + "->" + value);

				state = value;
			}
		}

		/// <summary>
		/// Check whether Match is open or not
		/// </summary>
		public bool IsOpen { get { return state >= STATE.OPENED; } }
		#endregion

		public MyMatchImplBase()
			: base()
		{
		}

		/////////////////////////////////////////////
		#region Implements
		protected Action<bool> openCallback;
		public void Open(int _gameVariant, Action<bool> callback)
        {
            Diagnostics.Debugger.Assert(state == STATE.NONE, "Match101.Open state:" + state);
            Diagnostics.Debugger.Assert(callback != null);

            // Stored before OpenImpl so the subclass can complete later through OnOpenInternal,
            // and so Close can report failure to it.
            this.openCallback = callback;

            // OPEN must be set before OpenImpl because OnOpenInternal asserts it.
            State = STATE.OPEN;
            
            OpenImpl(_gameVariant, callback);
        }
        protected virtual void OpenImpl(int _gameVariant, Action<bool> callback)
        {
            Diagnostics.Debugger.Assert(false, "MatchImplBase.OpenImpl called");
        }
		protected void OnOpenInternal(bool success)
		{
			Diagnostics.Debugger.Assert(state == STATE.OPEN, "Match101.OnOpenInternal state: " + state);
			Diagnostics.Debugger.Assert(openCallback != null, "MatchImplBase.OnOpenInternal : openCallback is null");

			// A failed open drops back to NONE so Open's NONE assert passes on the next attempt.
			if(State != STATE.OPENED)
				State = success ? STATE.OPENED : STATE.NONE;

			if(openCallback != null) {
				Platform.SafeCallback(openCallback, success);
				// Cleared so the open result is delivered at most once, even if Close runs
				// afterwards.
				openCallback = null;
			}
		}

		/// <summary>
		/// Close Match.
		/// </summary>
		/// <param name='opponent'>
		/// If true, the match connection has been lost externally. Otherwise, it is a request from the user.
		/// </param>
        public void Close(bool opponent)
        {
            Diagnostics.Debugger.Log("Match101.Close called " + state);

			// Only the first Close after an open does anything; later calls see NONE and return.
			if(state != STATE.NONE) {
				state = STATE.NONE;

				// must close at very first
				Platform.SafeCallback(openCallback, false);
				openCallback = null;
				// Pending ready and rematch callbacks are dropped so replies arriving after the
				// close cannot fire them.
				readyCallback = null;
				rematchCallback = null;

				// Listeners hear of the close before the transport is torn down in CloseImpl.
				if(OnClose != null) OnClose(opponent);

				CloseImpl(opponent);
			}

        }
        protected virtual void CloseImpl(bool opponent)
        {
			Diagnostics.Debugger.Assert(false, "MatchImplBase.CloseImpl called");
        }
		[Serializable]
		public class ReadyPacket
		{
			public object userData;
			public object message;
		}
		/// <summary>
		/// Holds the opponent's READY payload until the local side is also ready.
		/// </summary>
		protected object opponentReadyMessage;

		protected Action<MyMatch.User, object> readyCallback;

        /// <summary>
        /// Ready to this match.
        /// </summary>
        /// <param name="pkt">
        /// Initial packet data.
        /// </param>
        /// <param name="callback">
        /// this function is called when the match is ready.
        /// if match can not become ready, the callback not called.
        /// </param>
        public void Ready(object userData, object pkt, Action<MyMatch.User, object> callback)
        {
            Diagnostics.Debugger.Assert(state >= STATE.OPENED, "Match101.Ready state:" + state);

			Diagnostics.Debugger.Log("Match101.Ready called " + state);

			MyMatch.Me.userData = userData;
			MyMatch.Me.ready = true;

			ReadyPacket rtPkt = new ReadyPacket();
			rtPkt.userData = userData;
			rtPkt.message = pkt;
			// READY goes out before the state changes, carrying both the user data and the initial
			// packet.
			SendInternal((byte)PACKET.READY, rtPkt);

			State = STATE.READY;

			this.readyCallback = callback;

			// Without an opponent record, the match is treated as lost externally.
			if (MyMatch.Opponent == null)
			{
				Diagnostics.Debugger.Log(">>>>>>>>Ready Opponent is null >>>>>");

				Close(true);
			}else if (MyMatch.Opponent.ready)
            {
                Diagnostics.Debugger.Assert(null != readyCallback);
				Diagnostics.Debugger.Assert(null != opponentReadyMessage);

				// Both sides are ready; the callback is deferred through TaskManager.DoNextFrame,
				// and if Close has cleared it by then, the match is closed instead.
				State = STATE.PLAY;

				TaskManager.DoNextFrame(() => {
                    if(readyCallback != null) {
						readyCallback(MyMatch.Opponent, opponentReadyMessage);

						readyCallback = null;
                    } else {
                        Close(true);
                    }
				}, 1);
			}
        }

        public void Send(object msg)
		{
			// User messages travel as PLAY and surface through OnRecv on the receiving side.
			SendInternal((byte)PACKET.PLAY, msg);
		}

		private void SendInternal(byte cmd, object msg)
		{
            // msg must not be null, since the log calls GetType on it.
            Diagnostics.Debugger.Log("Match101.Send : cmd(" + cmd + "), msg type" + msg.GetType().FullName);

			SendInternalImpl(cmd, msg);
		}

        protected virtual void SendInternalImpl(byte cmd, object msg)
        {
			Diagnostics.Debugger.Assert(false, "MatchImplBase.SendInternalImpl called");
        }

		public void Fin(object pkt)
        {
			Diagnostics.Debugger.Assert(state == STATE.PLAY, "Match101.Fin state is not PLAY : "+state);

			Diagnostics.Debugger.Log("Match101.Fin isMaster(" + MyMatch.IsMaster + "), pkt(" + pkt.GetType().FullName + ")");

            // E.g. a non-master sends REQFIN; the master's OnRecvInternal calls Fin, which sends
            // FIN and runs FinInternal, and the non-master runs FinInternal on receiving FIN.
            if(MyMatch.IsMaster == false)
            {
				SendInternal((byte)PACKET.REQFIN, pkt);
            }
            else
            {
				SendInternal((byte)PACKET.FIN, pkt);

				FinInternal(pkt);
            }
        }

		protected void FinInternal(object msg)
        {
			Diagnostics.Debugger.Assert(state == STATE.PLAY, "Match101.FinInternal state is not PLAY : " + state);

			State = STATE.FIN;

			if(OnFin != null) OnFin(msg);
        }

		/// <summary>
		/// Callback(bool).success means that connection opened again successfully.
		/// </summary>
		/// <param name="answer"></param>
		/// <param name="callback"></param>
		public void ReMatch(bool answer, Action<bool> callback)
		{
			Diagnostics.Debugger.Assert(state == STATE.FIN);

			Diagnostics.Debugger.Log("Match101.ReMatch , state " + state);

			State = STATE.REMATCH;

			// Stored as an int so it can be sent and compared with the opponent's answer.
			MyMatch.Me.rematchAnswer = answer ? (int)REMATCH.OK : (int)REMATCH.CANCEL;
			rematchCallback = callback;

			SendInternal((byte)PACKET.REMATCH, MyMatch.Me.rematchAnswer);
			// If the opponent has already answered, the rematch resolves now; otherwise the
			// REMATCH case in OnRecvInternal resolves it. The result is true only if both sides
			// said OK, e.g. OK and CANCEL give false.
			if(	(MyMatch.Opponent.rematchAnswer == (int)REMATCH.OK) ||
				(MyMatch.Opponent.rematchAnswer == (int)REMATCH.CANCEL))
			{
				var result = ((MyMatch.Me.rematchAnswer == (int)REMATCH.OK) && (MyMatch.Opponent.rematchAnswer == (int)REMATCH.OK));
				// Returning to OPENED and clearing the ready flags and answers lets Ready be
				// called again for the next game.
				State = STATE.OPENED;

				MyMatch.InitUser();

				Platform.SafeCallback(rematchCallback, result);
				rematchCallback = null;
			}
		}

		protected void OnRecvInternal(byte cmd, object msg)
		{
            Diagnostics.Debugger.Log("Match101.OnRecvInternal : " + (PACKET)cmd);

			PACKET pkt = (PACKET)cmd;
			switch(pkt) {
				case PACKET.READY:
					{
						var data = msg as ReadyPacket;

						Diagnostics.Debugger.Assert(data != null, "OnRealTimeMessageReceived.packet is null:" + msg.GetType().FullName);
						Diagnostics.Debugger.Assert(MyMatch.Me != null, "OnRealTimeMessageReceived.PACKET.READY me null");
						Diagnostics.Debugger.Assert(MyMatch.Opponent != null, "OnRealTimeMessageReceived.PACKET.READY opponent null");
						// READY may arrive before or after the local Ready, hence OPENED or READY.
						Diagnostics.Debugger.Assert(State == STATE.OPENED || State == STATE.READY, "OnRealTimeMessageReceived opened nor ready" + State);
						MyMatch.Opponent.ready = true;
						MyMatch.Opponent.userData = data.userData;
						opponentReadyMessage = data.message;
						
						// have not ready, dont need callback
						if(MyMatch.Me.ready) {
							Diagnostics.Debugger.Assert(readyCallback != null, "OnRealTimeMessageReceived.readycallback is null");
							// The local Ready came first, so this packet completes the handshake.
							State = STATE.PLAY;

							if(readyCallback != null) {
								readyCallback(MyMatch.Opponent, data.message);
								readyCallback = null;
							}
						}

					}
					break;
				case PACKET.FIN:
					// Only the master sends FIN, so only a non-master should receive it.
					Diagnostics.Debugger.Assert(!MyMatch.IsMaster);
					FinInternal(msg);
					break;
				case PACKET.REQFIN:
					Diagnostics.Debugger.Assert(MyMatch.IsMaster);

					// A REQFIN arriving after the game has already finished is ignored.
					if(State == STATE.PLAY) {
						Fin(msg);
					} else {
						UnityEngine.Debug.LogWarning("Match101.OnRealTimeMessageReceived : packet.reqfin dupplicated" + State);
					}

					break;
				case PACKET.REMATCH:
					Diagnostics.Debugger.Assert(
						State == STATE.FIN ||
						State == STATE.REMATCH);

					// REMATCH carries the sender's answer as a boxed int.
					int answer = (int)msg;

					Diagnostics.Debugger.Assert(answer != (int)REMATCH.NONE, "MatchImplBase.OnRecv[Packet.REMATCH] Recieve message must 1 or 2,msg is" + answer);

					MyMatch.Opponent.rematchAnswer = answer;
					// Mirrors ReMatch: if the local answer is already set, this packet resolves
					// the rematch.
					if(MyMatch.Me.rematchAnswer != (int)REMATCH.NONE) {
						var result = ((MyMatch.Me.rematchAnswer == (int)REMATCH.OK) && (MyMatch.Opponent.rematchAnswer == (int)REMATCH.OK));

						State = STATE.OPENED;
						MyMatch.InitUser();

						Platform.SafeCallback(rematchCallback, result);
						rematchCallback = null;
					}
					break;

				case PACKET.PLAY:
					// PLAY payloads go to the user without changing state.
					if(OnRecv != null) OnRecv(msg);
					break;
				default:
					Diagnostics.Debugger.Assert(false, "Match101.OnReceive Unknown command : " + cmd);
					break;
			}
		}
        #endregion
        
        /////////////////////////////////////////////
		protected Action<bool> rematchCallback;

		/////////////////////////////////////////////
		public static byte[] ObjectToByteArray(byte cmd, object obj)
		{
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			using(var ms = new System.IO.MemoryStream()) {
				// Wire format: one command byte followed by the BinaryFormatter payload; the
				// receiver reads byte 0 as the command and deserializes from offset 1.
				ms.WriteByte(cmd);

				bf.Serialize(ms, obj);
				return ms.ToArray();
			}
		}


		public static object ByteArrayToObject(byte[] arrBytes, int offset)
		{
			using(var ms = new System.IO.MemoryStream()) {
				var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				// Copies the bytes after offset into a new stream and rewinds it, so
				// deserialization starts at the payload.
				ms.Write(arrBytes, offset, arrBytes.Length - offset);
				ms.Seek(0, System.IO.SeekOrigin.Begin);
				return bf.Deserialize(ms);
			}
		}
	}
}
