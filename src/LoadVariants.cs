/*
 * Runs a coroutine that creates the coroutine helper, then waits on the level loader; Initialize
 * keeps this object across scenes and initializes the asset bundle manager from the data folder.
 */
using UnityEngine;
using System.Collections;
using AssetBundles;

public class LoadVariants : MonoBehaviour
{
	bool waitForTouch
	{
		get { return false;}
	}

	void Start (){
		StartCoroutine( Begin() );
	}
	
	IEnumerator Begin(){
		// waitForTouch returns false, so this loop never waits.
		while(waitForTouch){
			yield return null;
		}

		CoroutineDummy.Instantiate();

		yield return LevelLoader.LoadLevelLoader(null);
	}


    void InitializeSourceURL()
    {
        AssetBundleManager.SetSourceAssetBundleURL(Application.dataPath + "/");
    }

    protected IEnumerator Initialize()
    {
        DontDestroyOnLoad(gameObject);
        InitializeSourceURL();

        var request = AssetBundleManager.Initialize();
        if (request != null)
            yield return StartCoroutine(request);
    }

}
