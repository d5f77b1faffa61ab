/*
 * Simulates a match locally without a network: opening creates both users, makes this side master
 * and reports success after one second. Each sent packet except FIN comes back one second later as
 * if the opponent had sent it.
 */
namespace PriveLio.MultiPlayer.Editor
{
	using System;
	using UnityEngine;
		
	public class MyMatchEditor101 : MyMatchImplBase
	{
		public MyMatchEditor101()
			: base()
		{
		}

		/////////////////////////////////////////////
		#region Override Impl functions

        protected override void OpenImpl(int _gameVariant, Action<bool> callback)
        {
			Debug.Log("MatchEditor101.OpenImpl");

			MyMatch.Me = new MyMatch.User();
			MyMatch.Opponent = new MyMatch.User();

			MyMatch.IsMaster = true;

			TaskManager.DoSecondsAfter(() =>
            {
				OnOpenInternal(true);
						
			}, 1f);
        }

		protected override void CloseImpl(bool opponent)
		{
			Debug.Log("MatchEditor101.CloseImpl");
		}

		protected override void SendInternalImpl(byte cmd, object msg)
		{

			Debug.Log("MatchEditor101.SendInternalImpl : " + (PACKET)cmd);

			TaskManager.DoSecondsAfter(() =>
			{
				
                if(cmd == (byte)PACKET.READY)
                {
                    // Copies this side's own userData onto both users, so the echoed READY makes
                    // the opponent look like a mirror of the player.
                    ReadyPacket pkt = msg as ReadyPacket;
                    MyMatch.Me.userData = pkt.userData;
                    MyMatch.Opponent.userData = pkt.userData;
                }

                // FIN is not echoed because this side is master and has already run FinInternal;
                // receiving it would fail the non-master assert and re-enter FinInternal outside
                // PLAY.
                if(cmd != (byte)PACKET.FIN)
                    OnRecvInternal(cmd, msg);

			}, 1f);
		}
		#endregion
	}
}
