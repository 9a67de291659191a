/*
 * Lets an attack remove the effect tile at its own grid position in its room.
 */
using UnityEngine;

public class EffectTileAttacker : MonoBehaviour
{
    private Attack _attack;

    protected virtual void Awake() 
    {
        _attack = GetComponent<Attack>();
        if(!_attack)
        {
            Debug.LogError("EffectTileAttacker must be attached to an Attack component!");
            return;
        }
    }

    public void DestroyEffectTiles() 
    {
        // Returns quietly when the attack, its grid object or its room is missing, as happens when
        // Awake found no Attack.
        if(_attack == null || _attack.gridObject == null || _attack.gridObject.room == null) 
        {
            return;
        }

        var effectTile = _attack.gridObject.room.GetEffectTileAtPos(_attack.gridObject.gridPos);
        if(effectTile != null) 
        {                
            effectTile.Die();
        }
    }
}
