/*
 * Asset-menu ScriptableObject describing one dungeon environment: ground plane, background color,
 * directional light, prop lists and density, UI colors, swappable tile and wall materials, floor,
 * wall and door pieces, and audio clips. It stores data only and runs no logic.
 */
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "Looty Dungeon/Environment Theme")]
public class EnvironmentTheme : ScriptableObject {

  //The unique ID of this item
  [ReadOnly]
  public string id;

  public string themeName = "Unnamed Theme";

  public bool GroundPlaneEnabled;
  
  public Material GroundPlaneMaterial;

  [Header("Background")]

  public Color BackgroundColor = new Color(0.21f, 0.09f, 0.39f);

  [Header("Lighting")]

  [FormerlySerializedAs("lightIntensity")]
  public float DirecitonalLightIntensity = 0.5f;

  [FormerlySerializedAs("lightColor")]
  public Color DirectionalLightColor = Color.white;

  [FormerlySerializedAs("lightAngle")]
  public Vector3 LightAngle = new Vector3(50f, 300f, 330f);

  public int PropAreaWidth = 3;

  public int PropAreaLength = 3;

  [Header("Props")]

  public GameObjectList PropPrefabList;

  [Tooltip("Number of props per sq meter (per 1 game tile)")]
  public float PropDensity = 0.05f;

  [Header("UI Attributes")]

  public Color UIPrimaryColor;

  public Color UISecondaryColor;

  [Header("Walls & Floors")]

  public SwappableShaderMaterial TileAndWallsMaterial;
  public SwappableShaderMaterial ColorizableGridObjectsMaterial;

  public GameObjectList floorTiles;

  public GameObjectList wallTiles;

  public RoomDoor door;

  [Header("Audio")]

  public AudioClip AmbienceLoop;

  public AudioClip Jingle;
    
}
