namespace PriveLio.MultiPlayer
{
	using System;

	public static class MyMatch
	{
		[System.Serializable]
		public class User
		{
			public object userData;
			public bool ready;
			public int rematchAnswer;
		}

		public static event Action<object> OnSend;
		public static event Action<object> OnRecv;
		public static event Action<object> OnFin;
		public static event Action<bool> OnClose;


		public static User Me;
		public static User Opponent;


		static private bool isMaster;
		public static bool IsMaster
		{
			get { return isMaster; }
			set { isMaster = value; }
		}

		public static int gameVariant;

		/////////////////////////////////////////////

		private static MyMatchImplBase impl;

		/////////////////////////////////////////////

		public static string TypeName { get { return impl.GetType().FullName; } }

		public static void SetActive(MyMatchImplBase _impl)
		{
			PriveLio.Diagnostics.Debugger.Log("Match.SetActive : " + _impl.GetType().FullName);

			if(impl != null) {
				impl.OnRecv -= FireOnRecv;
				impl.OnFin -= FireOnFin;
				impl.OnClose -= FireOnClose;
			}

			impl = _impl;

			impl.OnRecv += FireOnRecv;
			impl.OnFin += FireOnFin;
			impl.OnClose += FireOnClose;
		}

		public static void InitUser()
		{
			Diagnostics.Debugger.Assert(Me != null, "Match101.InitUser :: Me. is null");
			Diagnostics.Debugger.Assert(Opponent != null, "Match101.InitUser :: Me. is null");
			Me.ready = false;
			Me.rematchAnswer = (int)REMATCH.NONE;
			Opponent.ready = false;
			Opponent.rematchAnswer = (int)REMATCH.NONE;
		}

		/////////////////////////////////////////////
		#region Functions

		/// <summary>
		/// Check whether Match is open or not
		/// </summary>
		public static bool IsOpen { get { return impl.IsOpen; } }

		/// <summary>
		/// Open Match.
		/// </summary>
		/// <param name="callback">
		/// Callback with open result. Callback must not be null.
		/// </param>
		public static void Open(int _gameVariant, Action<bool> callback)
		{
			gameVariant = _gameVariant;
			impl.Open(_gameVariant, callback);
		}


		public static void Ready(object userData, object pkt, Action<User, object> callback)
		{
			PriveLio.Diagnostics.Debugger.Log(">>>>>>>>>>>>MyMatch.Ready>>>>>>>>>>>>>>>>>>");
			impl.Ready(userData, pkt, callback);
			PriveLio.Diagnostics.Debugger.Log("<<<<<<<<<<<<MyMatch.Ready<<<<<<<<<<<<<<<<<<");
		}

		/// <summary>
		/// Send the message to the opponent.
		/// </summary>
		/// <param name="msg">
		/// Message data. If you use realtime multi, you must pass serializable class.
		/// </param>
		public static void Send(object msg)
		{
			impl.Send(msg);
			FireOnSend(msg);
		}

		public static void ReMatch(bool answer, Action<bool> callback)
		{
			impl.ReMatch(answer, callback);
		}

		/// <summary>
		/// Close Match.
		/// </summary>
		/// <param name='opponent'>
		/// If true, the match connection has been lost externally. Otherwise, it is a request from the user.
		/// </param>
		public static void Close(bool opponent)
		{
			impl.Close(opponent);
		}

		public static void Fin(object pkt)
		{
			impl.Fin(pkt);
		}

		#endregion

		#region Match events

		/////////////////
		private static void FireOnSend(object msg)
		{
			if(MyMatch.OnSend != null) MyMatch.OnSend(msg);
		}

		private static void FireOnRecv(object msg)
		{
			if(MyMatch.OnRecv != null) MyMatch.OnRecv(msg);
		}

		private static void FireOnFin(object msg)
		{
			if(MyMatch.OnFin != null) MyMatch.OnFin(msg);
		}


		private static void FireOnClose(bool opponent)
		{
			if(MyMatch.OnClose != null) MyMatch.OnClose(opponent);
		}

		#endregion
	}
}
