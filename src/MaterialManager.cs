/*
 * Swaps material shaders when the quality level changes and restores them on teardown. Awake
 * subscribes to the static quality event. Start has each material back up its source. Each quality
 * change sets every material up for the new level. OnDestroy unsubscribes and then reverts the
 * materials. Static helpers copy a material together with its shader, and a coroutine cycles
 * shaders on a preloader renderer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MaterialManager : MonoBehaviour
{
	public SwappableShaderMaterial[] Materials;

	public Shader[] ShadersToPreload;

	[SerializeField]
	private Camera _preloaderCamera;

	[SerializeField]
	private Renderer _preloaderRenderer;

	private RenderTexture _preloaderRenderTex;

	private void Awake()
	{
		// Subscribed in Awake and removed in OnDestroy, as the event is static.
		QualityManager.OnSetQualityLevel += OnSetQualityLevel;
	}

	private void Start()
	{
		BackupMaterials();
	}

	private void OnDestroy()
	{
		QualityManager.OnSetQualityLevel -= OnSetQualityLevel;
		RevertMaterials();
	}

	private void Update()
	{
	}

	private void OnSetQualityLevel(LootyDungeon.QualityLevel level)
	{
		SetUpMaterials(level);
	}

	public void BackupMaterials()
	{
		for (int i = 0; i < Materials.Length; i++)
		{
			Materials[i].BackupSource();
		}
	}

	public void SetUpMaterials(LootyDungeon.QualityLevel level)
	{
		for (int i = 0; i < Materials.Length; i++)
		{
			Materials[i].SetUpMaterial(level);
		}
	}

	public void RevertMaterials()
	{
		for (int i = 0; i < Materials.Length; i++)
		{
			Materials[i].RevertToSource();
		}
	}

	public static Material CloneMaterialWithShader(Material srcMaterial)
	{
		Material result = new Material(srcMaterial);
		// The shader is assigned after construction so the copy ends up with the source's shader.
		result.shader = srcMaterial.shader;
		return result;
	}

	public static void PaintMaterialWithShader(ref Material reversionMaterial, Material backupMaterial)
	{
		// Properties are copied first and the shader is set afterwards, so the target ends up with
		// both the backup's values and its shader.
		reversionMaterial.CopyPropertiesFromMaterial(backupMaterial);
		reversionMaterial.shader = backupMaterial.shader;
	}

	[ContextMenu("Load all swappable materials")]
	public void LoadAllSwappableMaterials()
	{
		Materials = Resources.FindObjectsOfTypeAll<SwappableShaderMaterial>();
	}

	private void PreloadShaders()
	{
		StartCoroutine("PreloadShaderRoutine");
	}

	private IEnumerator PreloadShaderRoutine()
	{
		_preloaderRenderer.material = new Material(_preloaderRenderer.material);
		for (int i = 0; i < ShadersToPreload.Length; i++)
		{
			_preloaderRenderer.material.shader = ShadersToPreload[i];
			// Each shader stays on the renderer for a tenth of a second before the next one, and
			// afterwards both preloader objects are destroyed.
			yield return new WaitForSeconds(0.1f);
		}
		Object.Destroy(_preloaderCamera.gameObject);
		Object.Destroy(_preloaderRenderer.gameObject);
	}
}
