/*
 * Builds a demo room from spawner placements and a dummy player, then replays timed actions on it
 * in an endless loop. SetupRoom must run before Begin, since the actions drive the player it
 * creates. End stops the loop, pools the player and tears the room down.
 */
using System.Collections;
using UnityEngine;

internal struct PriorityLocation
{
    public readonly IntVector2 location;
    public readonly int priority;
    public PriorityLocation(IntVector2 location, int priority)
    {
        this.location = location;
        this.priority = priority;
    }
}

public class TheaterRoom : Room
{
    public GridObjectSpawner[] Spawners = new GridObjectSpawner[0];

    [Header("Theater Room")]
    public Player                       PlayerPrefab;
    public IntVector2                   PlayerStartPos;

    public float                        Duration;
    public TheaterAction[]              Actions;

    private GridObject[] objects;
    private Player       player;
        
    public void SetupRoom()
    {
        SpawnContainers();
        
        // A spawner with no customSpawnable aborts the whole setup, so later spawners, the player
        // and BecomeActive are all skipped.
        for( int i = 0; i < Spawners.Length; i++ )
        {
            GridObject prefab = Spawners[i].customSpawnable;
            if( prefab == null )
            {
                Debug.Log( "Spawner is missing custom spawnable" );
                return;
            }

            GridObject instance = ResourcesManager.InstantiatePoolable( prefab, null, false, false, false, "Default" );
            IntVector2 pos      = Spawners[i].GetGridPosFromPosition();
            instance.transform.rotation = Spawners[i].transform.rotation;
            AddGridObject( instance, pos );
        }
        
        player = ResourcesManager.InstantiatePoolable( PlayerPrefab, transform, true, true, true );
        player.isDummy = true;
        AddGridObject( player, PlayerStartPos );

        BecomeActive();
    }

    public void Begin()
    {
        // Stopping first keeps a repeated Begin from running two loops. The string form lets
        // StopCoroutine find coroutines started by name, including restarts.
        StopCoroutine( "Loop" );
        // The first pass waits 0.3 seconds before its first action, while each restart passes
        // zero.
        StartCoroutine( "Loop", 0.3f );
    }

    public void End()
    {
        StopCoroutine( "Loop" );
        player.BecomePoolableAndDisableComponents();
        player = null;

        BecomeInactiveAndPoolEverythingAndThenDestroySelf();
    }
    
    private IEnumerator Loop( float delay )
    {
        if( delay > 0.0f )
        {
            yield return new WaitForSeconds( delay );
        }

        float prevEventTime = 0.0f;
        float time          = 0.0f;
        int i = 0;
        while( i < Actions.Length )
        {
            float eventTime = Actions[i].EventTime;

            // Waits are relative to the previous group. For times 1.0, 1.0, 2.5 the loop waits
            // 1.0, runs both 1.0 actions, then waits 1.5.
            float waitTime = (eventTime-prevEventTime);

            yield return new WaitForSeconds( waitTime );
            time += waitTime;

            // Runs consecutive actions with exactly equal EventTime together, in array order, with
            // no wait between them.
            while( i < Actions.Length && Actions[i].EventTime == eventTime )
            {
                ExecuteAction( Actions[i] );
                ++i;
            }

            prevEventTime = eventTime;
        }

        // Pads the pass to Duration. With the last event at 2.5 and Duration 4 it waits 1.5 more,
        // and if events run past Duration it adds nothing.
        if( time < Duration )
        {
            yield return new WaitForSeconds( Duration-time );
        }
        
        // Restarts by starting a fresh coroutine under the same name, so End can still stop it.
        StartCoroutine( "Loop", 0.0f );
        yield break;
    }

    private void ExecuteAction( TheaterAction action )
    {
        // Movement, facing and powers each use if/else. Within one action, the animated step beats
        // teleport, animated facing beats snap, and activate beats release.
        IntVector2 forwardOffset     = CardinalDirections.ToIntVector2( action.Player.AnimateMoveDirection );

        // Move Player
        if( forwardOffset != IntVector2.zero)
        {
            player.movement.MoveTo( player.gridPos + forwardOffset, true, forwardOffset );
        }
        else if( action.Player.Teleport )
        {
            player.movement.MoveTo( action.Player.TeleportPosition, false, IntVector2.up );
        }

        if( action.Player.AnimateFaceDirection != Direction.NONE )
        {
            player.movement.TryRotateTo( CardinalDirections.ToIntVector2( action.Player.AnimateFaceDirection ), true );
        }
        else if( action.Player.SnapFaceDirection != Direction.NONE )
        {
            player.movement.TryRotateTo( CardinalDirections.ToIntVector2( action.Player.SnapFaceDirection ), false );
        }

        if( action.Player.ActivatePlayerPower )
        {
            player.ReadyPowers();
        }
        else if( action.Player.ReleasePlayerPower )
        {
            player.ExecutePowers();
        }

        if( action.Object.SpawnPrefab )
        {
            // With ClearBeforeSpawn set, the occupants of the cell are removed from the room and
            // pooled first. Otherwise any occupant blocks the spawn.
            var objs = GetGridObjectsAtPos( action.Object.SpawnPosition );
            if( action.Object.ClearBeforeSpawn )
            {
                while( objs.Count > 0 )
                {
                    GridObject o = objs[0];
                    RemoveGridObject( o );
                    o.BecomePoolableAndDisableComponents();
                    objs.RemoveAt(0);
                }    
            }
            
            if( objs.Count == 0 )
            {
                AddGridObject( action.Object.SpawnPrefab, action.Object.SpawnPosition, true );
            }
        }
        
        if( action.UI.ShowTouchHinter )
        {
            Singleton<TouchHinter>.Instance.AnimateHint( action.UI.HintType );
        }
    }
}
