/*
 * Keeps three timing settings for an attack timer and, because it runs in the editor as well as in
 * play, compares them every frame with copies of their last seen values. Any difference updates
 * the copy and asks the nearest parent RoomFragment to save. LoadData overwrites the settings and
 * refreshes the copies, and GetData packs the current values into a CustomAttackTimerData.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CustomAttackTimer : MonoBehaviour {
	
	[Tooltip("Delay before timer starts")]
	[SerializeField]
	private float initialDelay = 0.25F;
	
	[Tooltip("Delay between attacks")]
	[SerializeField]
	private float delayDuration = 1.5F;
	
	[Tooltip("Additional random amount added to delay")]
	[SerializeField]
	private float randomDelayAmount = 0.25F;
	
	/// <summary>
	/// Last seen copies of the three settings; Update compares against these to spot edits made
	/// since the previous frame.
	/// </summary>
	float lastInitialDelay;
    float lastDelayDuration;
    float lastRandomDelayAmount;
	
	void Start() {
       
        // Seeding the copies here keeps the first Update from treating the serialized starting
        // values as edits.
        ResetRecords();
	}

    private void ResetRecords() {
        // Keep track of previous values so that we can compare and see if we need to save
        lastInitialDelay = initialDelay;
        lastDelayDuration = delayDuration;
        lastRandomDelayAmount = randomDelayAmount;
    }

    void Update() {
        // All three settings are checked before saving, so edits to several of them in one frame
        // cause one save.
        bool needsSaving = false;
        if (lastInitialDelay != initialDelay) {
            lastInitialDelay = initialDelay;
            needsSaving = true;
        }
        if (lastDelayDuration != delayDuration) {
            lastDelayDuration = delayDuration;
            needsSaving = true;
        }
        if (lastRandomDelayAmount != randomDelayAmount) {
            lastRandomDelayAmount = randomDelayAmount;
            needsSaving = true;
        }
        if (needsSaving) {
            MitabexHelper.GetComponentInParents<RoomFragment>(this).SaveData(true);
        }
    }

    // DATA

    public void LoadData(CustomAttackTimerData data) {
        this.initialDelay = data.initialDelay;
        this.delayDuration = data.delayDuration;
        this.randomDelayAmount = data.randomDelayAmount;
        // The copies must match the loaded values; otherwise the next Update would see a change
        // and save the room again.
        ResetRecords();
    }

    public CustomAttackTimerData GetData() {
        return new CustomAttackTimerData(initialDelay, delayDuration, randomDelayAmount);
    }

}
