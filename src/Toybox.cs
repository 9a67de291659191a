/*
 * Shows one player prefab inside characterContainer as a non-playing display model, picking a
 * random player at Start if none was set.
 */
using UnityEngine;

public class Toybox : MonoBehaviour
{
    public Transform characterContainer;

    private Player player;

    void Start()
    {
        if (player == null)
        {
            SetPlayer(MitabexHelper.Random(ResourcesManager.GetAllPlayers()));
        }
    }

    public void SetPlayer(Player playerPrefab)
    {
        // Clears the previous model before placing the new one.
        characterContainer.DestroyChildren();
        player = ResourcesManager.InstantiatePoolable(playerPrefab, characterContainer);
        // Marked as a dummy and moved with all its children to the "Character Select" layer.
        player.isDummy = true;
        player.SetLayerRecursively(LayerMask.NameToLayer("Character Select"));
    }
}
