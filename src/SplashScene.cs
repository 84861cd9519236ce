/*
 * Starts loading build index 1 while the engine's splash screen plays, and holds activation back
 * until the splash has finished and loading has reached 0.9.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;

public class SplashScene : MonoBehaviour
{
	IEnumerator Start()
	{
		AsyncOperation op = SceneManager.LoadSceneAsync(1);
		op.allowSceneActivation = false;
		
		// wait until splash screen ends
		while (!SplashScreen.isFinished)
		{
			yield return null;
		}
		
		// wait for progress to reach at least 0.9f
		while (op.progress < 0.9f)
		{
			yield return null;
		}
		
		op.allowSceneActivation = true;		
	}
}
