/*
 * Each frame sets the Spine renderer's sortingOrder from the y position, so objects lower on
 * screen draw in front.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using DG.Tweening;
using CyvaTec.Games.Runtime.Serialization.Protobuf;

public class testhero : MonoBehaviour {
    SkeletonAnimation skeleton;
    // Use this for initialization
    void Start () {
        skeleton = GetComponent<SkeletonAnimation>();
    }
    // Update is called once per frame
    void Update () {
        // For example, y 50 gives 0, y 49 gives 100 and y 51 gives -100.
        skeleton.GetComponent<MeshRenderer>().sortingOrder = Mathf.CeilToInt((transform.position.y - 50) * -100);
    }
	
}
