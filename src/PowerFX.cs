/*
 * Draws a ring under the current player that shows their power state, following them on the ground
 * plane. PlayerManager's spawn event hands over each new player, and the player's ready, execute
 * and interrupt events switch among charging, ready and executing. Each unpaused frame, the
 * state's update method derives a 0–1 value and blends the ring's scale and colour between the off
 * and on settings.
 */
using UnityEngine;

public class PowerFX : MonoBehaviour
{
  public Color OffColor = new Color(1f, 1f, 1f, 0f);
  public Color OnColor = new Color(1f, 1f, 1f, 1f);
  public Renderer Renderer;
  public Transform RingTransform;
  public Vector3 OffScale;
  public Vector3 OnScale;
  public AnimationCurve ChargeUpCurve;
  public AnimationCurve DefaultCurve;
  public AnimationCurve HoldCurve;
  private Player _player;
  /// <summary>
  /// Holds the 0–1 value last shown on the ring, so each state method can compare with it or fade
  /// it.
  /// </summary>
  private float _chargeAmountDisplayed;
  private PowerFX.State _state;
  /// <summary>
  /// Time parameter for HoldCurve while READY, reset each time the power becomes ready.
  /// </summary>
  private float _readyTime;

  private void Start()
  {
    // Only players spawned after this Start runs are tracked.
    Singleton<PlayerManager>.Instance.onPlayerSpawned += new System.Action<Player>(this.SetPlayerForPowerFX);
    this.Renderer.material.color = this.OffColor;
  }

  private void Update()
  {
    // The ring freezes whenever timeScale is not exactly 1, which includes slow motion as well as
    // pause.
    if (!this._player || Time.timeScale != 1f)
      return;
    Vector3 position = this._player.transform.position;
    // Keeps the ring under the player with y pinned to 0, so it stays on the ground.
    this.transform.position = new Vector3(position.x, 0.0f, position.z);
    switch (this._state)
    {
      case PowerFX.State.CHARGING:
        this.UpdateCharging();
        break;
      case PowerFX.State.READY:
        this.UpdateReady();
        break;
      case PowerFX.State.EXECUTING:
        this.UpdateExecuting();
        break;
    }
  }

  private void UpdateCharging()
  {
    float lastAmountDisplayed = this._chargeAmountDisplayed;
    this._chargeAmountDisplayed = this._player.PowerActivateProgress;
    // Skips redrawing when progress is unchanged or not a finite number; for example, progress 0.5
    // gives t = ChargeUpCurve(0.5), and progress above 1 is clamped to 1.
    if (this._chargeAmountDisplayed == lastAmountDisplayed || float.IsNaN(this._chargeAmountDisplayed) || float.IsInfinity(this._chargeAmountDisplayed))
      return;
    float t = this.ChargeUpCurve.Evaluate(Mathf.Clamp01(this._chargeAmountDisplayed));
    this.RingTransform.localScale = Vector3.Lerp(this.OffScale, this.OnScale, t);
    this.Renderer.material.color = Color.Lerp(this.OffColor, this.OnColor, t);
  }

  private void UpdateExecuting()
  {
    // Decays exponentially at a frame-rate-dependent rate: at 60 fps the factor is about 0.33, so
    // 1.0 falls to 0.67, 0.44, 0.30, then 0.20, and snaps to zero on the eighth frame.
    this._chargeAmountDisplayed = Mathf.Lerp(this._chargeAmountDisplayed, 0.0f, Time.deltaTime * 20f);
    // Lerp never reaches zero exactly, so at 0.05 or below it snaps to zero and charging resumes.
    if (this._chargeAmountDisplayed <= 0.05f)
    {
      this._chargeAmountDisplayed = 0.0f;
      this._state = PowerFX.State.CHARGING;
    }
    float t = this.DefaultCurve.Evaluate(this._chargeAmountDisplayed);
    this.RingTransform.localScale = Vector3.Lerp(this.OffScale, this.OnScale, t);
    this.Renderer.material.color = Color.Lerp(this.OffColor, this.OnColor, t);
  }

  private void UpdateReady()
  {
    // Advances the hold-curve time by three units per second from its starting value, so the ring
    // pulses for as long as HoldCurve varies.
    this._readyTime += Time.deltaTime * 3f;
    this._chargeAmountDisplayed = this.HoldCurve.Evaluate(this._readyTime);
    float t = this._chargeAmountDisplayed;
    this.RingTransform.localScale = Vector3.Lerp(this.OffScale, this.OnScale, t);
    this.Renderer.material.color = Color.Lerp(this.OffColor, this.OnColor, t);
  }

  public void SetPlayerForPowerFX( Player player )
  {
    // Unhooks the previous player before hooking the new one, so events from a replaced player no
    // longer reach this ring.
    if (this._player != null)
    {
      this._player.OnReadyPower -= new Player.ReadyPowerHandler(this.OnPlayerReadyPower);
      this._player.OnExecutePower -= new Player.ExecutePowerHandler(this.OnPlayerExecutePower);
      this._player.OnInterruptPower -= new Player.InterruptPowerHandler(this.OnInterruptPower);
      this._player.movement.onMovementEnd -= new Movement.EndMovementHandler(this.OnPlayerMovementEnd);
    }
    if (player == null)
      return;
    this._player = player;
    this._player.OnReadyPower += new Player.ReadyPowerHandler(this.OnPlayerReadyPower);
    this._player.OnExecutePower += new Player.ExecutePowerHandler(this.OnPlayerExecutePower);
    this._player.OnInterruptPower += new Player.InterruptPowerHandler(this.OnInterruptPower);
    this._player.movement.onMovementEnd += new Movement.EndMovementHandler(this.OnPlayerMovementEnd);
    Vector3 position = this._player.transform.position;
    this.transform.position = new Vector3(position.x, 0.0f, position.z);
    // Moves the ring onto the player's layer, so any camera culling by layer treats the ring the
    // same as the player.
    MitabexHelper.SetLayerRecursively(this.RingTransform, player.gameObject.layer);
    this._state = PowerFX.State.CHARGING;
    // Puts the ring back to its off look, so a state left over from the previous player doesn't
    // show.
    this.RingTransform.localScale = this.OffScale;
    this.Renderer.material.color = this.OffColor;
  }

  private void OnPlayerReadyPower( )
  {
    this._state = PowerFX.State.READY;
    this._chargeAmountDisplayed = 1f;
    // The hold curve is sampled starting at time 3.141593.
    this._readyTime = 3.141593f;
  }

  private void OnPlayerExecutePower( )
  {
    this._state = PowerFX.State.EXECUTING;
  }

  private void OnInterruptPower( )
  {
    this._state = PowerFX.State.CHARGING;
  }

  private void OnPlayerMovementEnd( Movement movement, IntVector2 startPos, IntVector2 endPos )
  {
    Vector3 position = this._player.transform.position;
    this.transform.position = new Vector3(position.x, 0.0f, position.z);
  }

  private enum State
  {
    CHARGING,
    READY,
    EXECUTING,
  }
}
