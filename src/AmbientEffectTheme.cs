/*
 * Serializable bundle of one theme's visual settings: background and light colors, prop and tile
 * materials, UI colors and prop scattering values. It holds data only.
 */
using System;
using UnityEngine;

[Serializable]
public class AmbientEffectTheme {

  public string Name;

  [Header("Ambient Environment")]

  public Color BackgroundColor;

  [Header("Props")]

  public Material PropMaterial;
    
  public GameObject PropsPrefab;

  [Header("Tiles and Walls")]

  public Material TilesAndWallsMaterial;
  
  [Header("UI Attributes")]

  public Color UIPrimaryColor;
  
  public Color UISecondaryColor;

  public Color DirectionalLightColor = Color.white;

  public float DirecitonalLightIntensity = 1f;

  public int PropAreaWidth = 3;

  public int PropAreaLength = 3;

  [Tooltip("Number of props per sq meter (per 1 game tile)")]
  public float PropDensity = 0.05f;

}
