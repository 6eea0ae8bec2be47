/*
 * Provides empty Unity Start and Update hooks that do no work.
 */
using UnityEngine;

public class FileTest : MonoBehaviour
{
	void Start () {		
		
	}
	
	void Update () {
		
	}
}
