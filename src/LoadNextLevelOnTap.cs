/*
 * Loads the next level whenever the primary mouse button is released.
 */
using UnityEngine;

public class LoadNextLevelOnTap : MonoBehaviour {
	void Start () {
		
	}
	
	void Update () {
		if(Input.GetMouseButtonUp(0)){
			GameController.LevelList.LoadNextLevel();
		}
	}
}
