/*
 * Shows a hint that monsters must be killed: Show plays a sound, triggers this object's "show"
 * animation and puts one marker on each monster, reusing markers from earlier calls and creating
 * new ones as needed; Destruct destroys every marker.
 */
using System.Collections.Generic;
using UnityEngine;

public class LockedDoorHinter : MonoBehaviour
{
    private const string KillMonsterPrefabPath = "Prefabs/UI/Kill Monster Hinter";
    public GameObject MonsterMarkerPrefab;

    List<Animator> monsterMarkers;

    void Start()
    {
    }

    public void Show(List<GridObject> monsters)
    {
        Singleton<InterfaceSoundsList>.Instance.needToKillMonstersHinter.Play();
        GetComponent<Animator>().SetTrigger("show");

        // A null or empty list is replaced by a new one; markers kept from an earlier call are
        // reused below by index.
        if (monsterMarkers == null || monsterMarkers.Count == 0)
        {
            monsterMarkers = new List<Animator>();
        }

        GameObject markerPrefab = MonsterMarkerPrefab;
        for (int i = 0; i < monsters.Count; i++)
        {
            Animator markerAnimator;
            if (i < monsterMarkers.Count)
            {
                markerAnimator = monsterMarkers[i];
            }
            else
            {
                markerAnimator = Instantiate(markerPrefab).GetComponent<Animator>();
                monsterMarkers.Add(markerAnimator);
            }
            // The marker is placed on the monster at once and then follows it through
            // FollowGameObject.
            markerAnimator.GetComponent<FollowGameObject>().target = monsters[i].transform;
            markerAnimator.transform.position = monsters[i].transform.position;
            markerAnimator.SetTrigger("show");
        }
        // Markers left from a larger earlier call are destroyed when fewer monsters are passed.
        for (int i = monsters.Count; i < monsterMarkers.Count; i++)
        {
            Destroy(monsterMarkers[i].gameObject);
        }
        // With 5 markers and 3 monsters, indices 3 and 4 are destroyed above and removed here,
        // leaving 3.
        monsterMarkers.RemoveRange(monsters.Count, monsterMarkers.Count - monsters.Count);
    }

    public void Hide()
    {

    }

    public void Destruct()
    {
        // Needs an earlier Show, since monsterMarkers stays null until then and is null again
        // afterwards.
        foreach (Animator marker in monsterMarkers)
        {
            Destroy(marker.gameObject);
        }
        monsterMarkers = null;
    }
}
