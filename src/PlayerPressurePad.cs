using System;
using UnityEngine;

[RequireComponent(typeof(GridObject))]
/// <summary> Define areas that players can stand on. Can trigger effects when a player steps on this tile. </summary>
public class PlayerPressurePad : MonoBehaviour, IPoolableComponent {

	private GridObject _gridObject;
	private Player _player;

	public delegate void PlayerEnterHandler (Player player);
	public event PlayerEnterHandler OnPlayerEnter;

	public delegate void PlayerExitHandler (Player player);
	public event PlayerExitHandler OnPlayerExit;

	public bool OccupiedByPlayer { get; private set; }

	private void Awake()
	{
		_gridObject = GetComponent<GridObject>();
	}

	protected virtual void Start () {

	}

	private void PlayerEnter (Player player)
	{
		// Occupancy is updated before listeners run so they see the new state.
		OccupiedByPlayer = true;
		if (OnPlayerEnter != null) {
			OnPlayerEnter(player);
		}
	}

	private void PlayerExit (Player player)
	{
		OccupiedByPlayer = false;
		if (OnPlayerExit != null) {
			OnPlayerExit(player);
		}
	}

	#region Movement events

	private void OnPlayerMovementEnded (Movement movement, IntVector2 startPos, IntVector2 endPos)
	{
		// Object might not be in a room anymore if it's unpooled, but the event handler is still attached.
		if (!_gridObject.room) { return; }

		// Player isn't in the same room; non-matching tile.
		if (_gridObject.room != _player.room) { return; }

		// Going onto our tile
		if (endPos == _gridObject.gridPos) {
			PlayerEnter(_player);
		}
		// Coming off of our tile
		else if (OccupiedByPlayer) {
			PlayerExit(_player);
		}
	}

	#endregion

	private void SetPlayer (Player player) {
		// Unhooks the previous player so a respawn doesn't leave two movement subscriptions.
		if (_player != null) {
			_player.movement.onMovementEnd -= OnPlayerMovementEnded;
		}
		
		_player = player;

		if (_player != null) {
			_player.movement.onMovementEnd += OnPlayerMovementEnded;
		}
	}

	#region IPoolableComponent implementation

	public void BecomePoolableAndDisable ()
	{
		// Must mirror the subscription in BecomeActiveFromPool, or pooled pads keep receiving
		// spawn events.
		Singleton<PlayerManager>.Instance.onPlayerSpawned -= SetPlayer;
	}

	public void BecomeActiveFromPool ()
	{
		// The pad follows the hero already in the run (its room may be built after the spawn), and
		// each one spawned after activation.
		SetPlayer(Singleton<PlayerManager>.Instance.CurrentPlayer);
		Singleton<PlayerManager>.Instance.onPlayerSpawned += SetPlayer;
	}

	#endregion
}
