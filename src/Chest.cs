/*
 * When the required blocker reports an interaction, waits a warm-up delay, then spawns a random
 * number of coins one at a time from the chest's grid object and hands each straight to the
 * current player. After a final delay the grid object is returned to the pool. Init can override
 * the serialized coin range before opening.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(InteractableMovementBlocker))]
public class Chest : MonoBehaviour {

    private InteractableMovementBlocker _blocker;

    [SerializeField]
    private int _minCoins = 5;
    [SerializeField]
    private int _maxCoins = 10;

    [SerializeField]
    private float _animWarmupDuration = 0.5f;
    [SerializeField]
    private float _giveCoinsDuration = 0.8f;
    [SerializeField]
    private float _destroyAfterDuration = 1f;

    void Awake() {
        _blocker = GetComponent<InteractableMovementBlocker>();
        _blocker.OnInteracted += OnOpened;
    }


    // Use this for initialization
    protected virtual void Start() {

    }

    public void Init(int minCoins, int maxCoins) {
        _minCoins = minCoins;
        _maxCoins = maxCoins;
    }

    private void OnOpened() {
        StartCoroutine(TreasureRoutine());
    }

    IEnumerator TreasureRoutine() {
        yield return new WaitForSeconds(_animWarmupDuration);

        int count = CalculateCoinCount();
        // Spreads the give duration over the coins: 0.8s with 4 coins gives 0.2s between coins.
        // Count is at least 1, so the division is never by zero.
        float period = _giveCoinsDuration / count;

        while (count > 0) {
            Pickup coin = LevelDirector.Instance.AddTreasureFromGridObject(_blocker.gridObject).GetComponent<Pickup>();
            coin.PickedUpBy(PlayerManager.Instance.CurrentPlayer);
            count--;
            // No wait after the last coin, so the destroy delay follows it directly.
            if (count > 0) {
                yield return new WaitForSeconds(period);
            }
        }

        yield return new WaitForSeconds(_destroyAfterDuration);

        _blocker.gridObject.BecomePoolableAndDisableComponents();
    }

    private int CalculateCoinCount() {
        // Min and Max tolerate a swapped range. The int overload of Range excludes its upper
        // bound, hence the +1: a range of 5 and 10 yields 5 through 10 inclusive.
        int coins = UnityEngine.Random.Range(Mathf.Min(_minCoins, _maxCoins), Mathf.Max(_minCoins, _maxCoins) + 1);
        // A floor of one guarantees at least one coin even for a zero or negative range.
        return Mathf.Max(1, coins);
    }
}
