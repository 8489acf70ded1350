/*
 * A lazily created singleton that logs its creation and survives scene loads through
 * DontDestroyOnLoad.
 */
using UnityEngine;
	
public class CoroutineDummy : SingletonBehaviorLazy<CoroutineDummy>
{
	protected override void OnEnable()
	{
		base.OnEnable ();
		Debug.Log ("Created persistent CoroutineDummy object");
		DontDestroyOnLoad (this.gameObject);
	}

	protected override void OnDisable()
	{
		base.OnDisable ();
    }
}
