using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Logs the sprite texture once a second for as long as the object is active.
/// </summary>
public class SpriteLogger : MonoBehaviour 
{

	SpriteRenderer spriteRenderer;

	// Use this for initialization
	void Start () 
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
		StartCoroutine(LogTexture());
	}

	// Update is called once per frame
	void Update () 
	{
	}

	IEnumerator LogTexture()
	{
		while(true)
		{
			// This throws if there is no SpriteRenderer or sprite.
			Debug.Log(gameObject.GetPath() + " has this texture " + spriteRenderer.sprite.texture);

			yield return new WaitForSeconds(1);
		}
	}
}
