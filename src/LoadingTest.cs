/*
 * One second after Start, loads the "Sound Controller" prefab from Resources and instantiates a
 * copy of it in the scene.
 */
using UnityEngine;

public class LoadingTest : MonoBehaviour
{
	void Start ()
	{
		Invoke("DelayedInit", 1);				
	}

    private void DelayedInit()
    {
        GameObject obj = Resources.Load("Sound Controller") as GameObject;

		     	GameObject.Instantiate(obj);

    }
	void Update () {
		
	}
}
