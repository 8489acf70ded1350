/*
 * Ends the intro by announcing a camera change on the GameController, then enabling puzzle input.
 */
using UnityEngine;

public class IntroController : MonoBehaviour
{
	public void EndIntro()
	{
		SingletonBehavior<GameController>.Instance.AnnouceCameraChanged();
		SingletonBehavior<GameController>.Instance.EnablePuzzleInput();
	}
}
