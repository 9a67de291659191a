/*
 * Describes one timed step of a scripted sequence. It groups player, object and UI instructions,
 * which TheaterRoom's loop carries out when EventTime is reached.
 */
using System;
using UnityEngine;

[Serializable]
public class TheaterAction
{
    [Serializable]
    public class DummyPlayerAction
    {
        public bool              Teleport = false;
        public IntVector2        TeleportPosition;
        
        public bool              ActivatePlayerPower = false;
        public bool              ReleasePlayerPower = false;

        /// <summary>
        /// When this gives a nonzero offset, the player takes a one-cell animated step and Teleport
        /// is ignored for that action.
        /// </summary>
        public Direction         AnimateMoveDirection  = Direction.NONE;
        public Direction         AnimateFaceDirection  = Direction.NONE;
        public Direction         SnapFaceDirection  = Direction.NONE;

    }

    [Serializable]
    public class DummyObjectAction
    {
        public GridObject           SpawnPrefab;
        public IntVector2           SpawnPosition;
        public bool                 ClearBeforeSpawn;
    }

    [Serializable]
    public class UIAction
    {
        public bool ShowTouchHinter;
        public TouchControlHintType HintType;
    }

    public string                   Nickname;
    /// <summary>
    /// Seconds from the start of the loop. Actions are assumed to be in ascending order, because
    /// the loop waits only the difference from the previous group.
    /// </summary>
    public float                    EventTime;
    public DummyPlayerAction        Player = new DummyPlayerAction();
    public DummyObjectAction        Object = new DummyObjectAction();
    public UIAction                 UI     = new UIAction();
}
