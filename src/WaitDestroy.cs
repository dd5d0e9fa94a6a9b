/*
 * Destroys its GameObject through a coroutine, waittime seconds (0.2 by default) after Start.
 */
using UnityEngine;
using System.Collections;
 
public class WaitDestroy : MonoBehaviour
{
    public float waittime = 0.2f;
 
    // Use this for initialization
	 void Start () 
	{
	    StartCoroutine(waitDestroy());
	}
    
    IEnumerator waitDestroy()
    {
        yield return new WaitForSeconds(waittime);
        Destroy(gameObject);
    }    
}
