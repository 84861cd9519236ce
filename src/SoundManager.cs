/*
 * Empty component whose Start and Update do nothing.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	void Start()
	{
		
	}

	void Update()
	{
		
	}
}
