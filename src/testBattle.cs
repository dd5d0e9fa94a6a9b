/*
 * Test script that passes its public HeroIDLV list to the battle preview panel singleton once, on
 * Start.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using Spine;
using DG.Tweening;
using CyvaTec.Games.Runtime.Serialization.Protobuf;

public class testBattle : MonoBehaviour {
    public List<HeroIDLV> testlist = new List<HeroIDLV>();
    // Use this for initialization
    void Awake()
    {
       
    }
	void Start () {
        BattlePreviewPanel.GetInstance().Refresh(testlist);
    }
	
	// Update is called once per frame
	void Update () {

    }
}
