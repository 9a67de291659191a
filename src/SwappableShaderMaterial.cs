using UnityEngine;

/// <summary>
/// Asset that switches its shared material between a normal and a fast shader depending on the
/// quality level.
/// </summary>
[CreateAssetMenu(menuName="Looty Dungeon/Swap-Shader Material")]
public class SwappableShaderMaterial : ScriptableObject
{
    
    [SerializeField]
    private Material 
        _srcMaterial;

    private Material
        _srcMaterialBackup;

    [SerializeField]
    private Shader
        _normalShader;

    [SerializeField]
    private Shader
        _fastShader;


    public Material GetMaterial()
    {
        return _srcMaterial;
    }

    public void SetUpMaterial(LootyDungeon.QualityLevel level)
    {
        switch (level)
        {
            // Any unlisted quality level uses the normal shader.
            default:
            case LootyDungeon.QualityLevel.Normal:
            case LootyDungeon.QualityLevel.Extra:
                // If the shader is unassigned, the material keeps its current shader and only a
                // warning is logged.
                if (_normalShader) {
                    _srcMaterial.shader = _normalShader;
                }
                else {
                    Debug.LogWarning(string.Format("\"Normal\" shader not assigned for Swap-Shader Material: \"{0}\"", name));
                }
                break;
            case LootyDungeon.QualityLevel.Fast:
                if (_fastShader) {
                    _srcMaterial.shader = _fastShader;
                }
                else {
                    Debug.LogWarning(string.Format("\"Fast\" shader not assigned for Swap-Shader Material: \"{0}\"", name));
                }
                break;
        }
    }


    /// <summary>
    /// BackupSource must be called before RevertToSource, or the restore uses a null backup.
    /// </summary>
    public void BackupSource()
    {
        _srcMaterialBackup = MaterialManager.CloneMaterialWithShader(_srcMaterial);
    }

    public void RevertToSource()
    {
        MaterialManager.PaintMaterialWithShader(ref _srcMaterial, _srcMaterialBackup);
    }
 
}
