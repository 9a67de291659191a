/*
 * MonoBehaviour marker for environment props; its Start and Update bodies are empty.
 */
using UnityEngine;

public class EnvironmentProp : MonoBehaviour {


  void Start () {
		
  }

  void Update () {
		
  }
}
