using UnityEngine;

[RequireComponent(typeof(Player))]
public class CloakAbilityBase : TieredComponent
{
    public Renderer PlayerRenderer;
    public Material CloakMaterial;

    public VFXObject BeginCloakVFX;
    public VFXObject ExitCloakVFX;

    protected virtual void Start()
    {
        _player = GetComponent<Player>();
        // Copies let the renderer swap between its own instances instead of changing the shared
        // assets. With no renderer there is nothing to swap back to.
        if (this.PlayerRenderer)
        {
            _normalMaterial = new Material(this.PlayerRenderer.material);
            _normalMaterial.shader = this.PlayerRenderer.material.shader;
        }
        
        _cloakMaterial = new Material(this.CloakMaterial);
        _cloakMaterial.shader = this.CloakMaterial.shader;
    }

    void Update()
    {
        // Pressing 6 toggles the cloak state.
        if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            bool detectable = !this._player.Detectable;
            this.SetPlayerCloaked(!detectable);
        }
    }

    protected void SetPlayerCloaked(bool cloaked)
    {
        // The value returned by SetStealthed decides whether the begin or exit effect plays. The
        // material swap happens either way.
        bool playvfx = this._player.SetStealthed(cloaked);
        this.ShowCloakedEffect(cloaked, playvfx);
    }

    protected void ShowCloakedEffect(bool showCloakEffect, bool playvfx)
    {
        Material targetMaterial = showCloakEffect ? this._cloakMaterial : this._normalMaterial;
        // Skips the swap when no renderer is assigned, or when Start has not yet built the
        // materials.
        if (this.PlayerRenderer && targetMaterial != null)
        {
            this.PlayerRenderer.material = targetMaterial;
        }

        VFXObject vfx = showCloakEffect ? this.BeginCloakVFX : this.ExitCloakVFX;
        if (vfx && playvfx)
        {
            // The effect is parented to this transform, so it follows the character.
            ResourcesManager.InstantiatePoolable(vfx, this.transform, true, false, false, "Default");
        }
    }

    protected Player _player;

    private Material _normalMaterial;
    private Material _cloakMaterial;
}
