/*
 * Carries match-wide events between clients through Photon's view serialization. The public Send
 * methods only queue an event. Each time Photon serializes the view, the owner writes at most one
 * queued event and its payload. Receivers read the same layout back and hand it to
 * MultiplayerManager or GameTime. General events go first, and finish positions are written only
 * once the general queue is empty. Writer and reader must agree on the value order for every event
 * kind.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MultiplayerSynchronizer : Photon.MonoBehaviour {

	public enum MultiplayerSyncEvent {
		InitiateStartCountdown,
		GameSync,
		PlayerFinished,
		PlayerFinishedAtPosition,
		Overdue };

	/// <summary>
	/// Drained by one entry per serialization tick, so several events queued in one frame go out
	/// over several ticks.
	/// </summary>
	private Queue<MultiplayerSyncEvent> eventQueue = new Queue<MultiplayerSyncEvent>();
	private Queue<PlayerPosition> finishPosQueue = new Queue<PlayerPosition>();

	public void SendGameSync() {
		eventQueue.Enqueue(MultiplayerSyncEvent.GameSync);
	}

	public void SendInitiateNewGame() {
		eventQueue.Enqueue(MultiplayerSyncEvent.InitiateStartCountdown);
	}

	public void SendPlayerFinished() {
		eventQueue.Enqueue(MultiplayerSyncEvent.PlayerFinished);
	}

	public void SendPlayerFinishedAtPosition(PlayerPosition pp) {
		finishPosQueue.Enqueue(pp);
	}

	public void SendOverdue() {
		eventQueue.Enqueue(MultiplayerSyncEvent.Overdue);
	}

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		if (stream.isWriting) {
			SendEvent(stream);
		}
		else {
			ReceiveEvent(stream);
		}
	}

	private void SendEvent(PhotonStream stream) {
		if (0 < eventQueue.Count) {
			// Each case writes the event tag first and then its payload, in exactly the order
			// ReceiveEvent reads them back.
			switch (eventQueue.Dequeue()) {
			case MultiplayerSyncEvent.GameSync:
				stream.SendNext(MultiplayerSyncEvent.GameSync);
				stream.SendNext(GameTime.TotalTime);
				break;
			case MultiplayerSyncEvent.InitiateStartCountdown:
				stream.SendNext(MultiplayerSyncEvent.InitiateStartCountdown);
				break;
			case MultiplayerSyncEvent.PlayerFinished:
				stream.SendNext(MultiplayerSyncEvent.PlayerFinished);
				stream.SendNext(PhotonNetwork.playerName);
				stream.SendNext(GameTime.CurrentGameTime);
				stream.SendNext(MultiplayerManager.mm.finishLineDistance);
				break;
			case MultiplayerSyncEvent.Overdue:
				stream.SendNext(MultiplayerSyncEvent.Overdue);
				break;
			}
		}
		// if no other events to send finish positions
		else if (0 < finishPosQueue.Count) {
			PlayerPosition pp = finishPosQueue.Dequeue();
			stream.SendNext(MultiplayerSyncEvent.PlayerFinishedAtPosition);
			stream.SendNext(pp.Id);
			stream.SendNext(pp.Position);
			stream.SendNext(pp.Time);
			stream.SendNext(MultiplayerManager.mm.finishLineDistance);
		}
	}

	private void ReceiveEvent(PhotonStream stream) {
			// The first value is the event tag, and it decides how many further values follow; for
			// example, PlayerFinishedAtPosition reads four: id, position, time and finish-line
			// distance.
			switch ((MultiplayerSyncEvent)stream.ReceiveNext()) {
			case MultiplayerSyncEvent.GameSync:
				GameTime.SetTotalTime((float)stream.ReceiveNext());
				break;
			case MultiplayerSyncEvent.InitiateStartCountdown:
				MultiplayerManager.mm.StartNewGameCountdown();
				break;
			case MultiplayerSyncEvent.PlayerFinished:
				string name = (string)stream.ReceiveNext();
				float time = (float)stream.ReceiveNext();
				float fd = (float)stream.ReceiveNext();
				MultiplayerManager.mm.PlayerFinished(name, time, fd);
				break;		
			case MultiplayerSyncEvent.PlayerFinishedAtPosition:
				name = (string)stream.ReceiveNext();
				int position = (int)stream.ReceiveNext();
				time = (float)stream.ReceiveNext();
				fd = (float)stream.ReceiveNext();
				PlayerPosition pp = new PlayerPosition(name, position, time);
				MultiplayerManager.mm.PlayerFinishedAt(pp, fd);
				break;			case MultiplayerSyncEvent.Overdue:
				MultiplayerManager.mm.Overdue();
				break;
			}
	}
}
