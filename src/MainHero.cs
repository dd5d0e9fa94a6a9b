/*
 * Turns a spawned character prefab into a FairyGUI display object and walks it toward a target
 * point every frame. Both Init overloads set it up: each clones a prefab, moves its "hp" marker
 * under the "skeleton" child, wraps the skeleton in a GoWrapper on a GGraph, and hooks Update to a
 * MonoComponent on the skeleton. Update is driven by that component, so it runs once per frame for
 * as long as the skeleton object lives. Each frame it keeps any speech bubble pinned to the "hp"
 * marker, fires distance-triggered actions, and steps the graph toward targetpos. The second
 * overload also picks a scripted line and walking speed from the MainHeroType.
 */
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
using DG.Tweening;

/// <summary>
/// One-shot trigger: Update calls action once, on the first frame the graph's x goes past greaterX,
/// then removes it from the list.
/// </summary>
public class AutoAction{
	public float greaterX;
    public float lowerX;
	public System.Action action;
}

public class MainHero { 
	public int roleid;
	private int actionid;
	MainHeroType type;
	public GGraph gcom;
	GComponent talkCom;
	Vector3 targetpos;
	SkeletonAnimation skeleton;
	float timecountingTalk;
	float speed = 1;
	public List<AutoAction> actionlist = new List<AutoAction>();
	public MainHero(){}
	public void Init(int id,GGraph graph){
		roleid = id;
		gcom = graph;
		// Loads the prefab as "sgry/hero0" plus the id, so id 3 loads "sgry/hero03".
		GameObject obj = GameObject.Instantiate(Resources.Load("sgry/hero0"+id)) as GameObject;
		skeleton = obj.transform.Find("skeleton").GetComponent<SkeletonAnimation>(); 
		// The "hp" marker is moved under the skeleton so it stays attached once the skeleton is
		// taken out of the cloned root; Update and Talk read its world position to place the
		// bubble.
		obj.transform.Find("hp").parent = skeleton.transform;
		skeleton.transform.localScale = new Vector3(-70f,70f,70);
		MonoComponent mono = skeleton.gameObject.AddComponent<MonoComponent>();
		mono.OnUpdate = this.Update;
		skeleton.state.SetAnimation(0, "idle", true);
		GoWrapper gw = new GoWrapper(skeleton.gameObject);

		if(graph.displayObject != null){
			graph.displayObject.Dispose();
		}
		// GoWrapper moves the skeleton under its own node, so destroying the cloned root on the
		// next line leaves the skeleton and its MonoComponent alive.
		graph.SetNativeObject(gw);
		GameObject.Destroy(obj);
		targetpos = graph.position;
		// Sets a random countdown of 10 to 15 seconds in timecountingTalk.
		timecountingTalk = UnityEngine.Random.Range(10f,15f);
		type = MainHeroType.STAND;
	}
	
	public void Init(GameObject obj,Vector3 scale,Vector3 pos,int targetx,int orderindex,MainHeroType mht,int ai){
		actionid = ai;
		GGraph graph = new GGraph();
		// The graph is 60×100 with a bottom-centre pivot, so pos works as a foot position: the
		// graph is placed at pos.x + 30 and pos.y − 100.
		graph.SetSize(60,100);
		graph.SetPivot(0.5f,1);
		MainMenu.GetInstance().gcom.AddChild(graph);
		MainMenu.GetInstance().gcom.SetChildIndexBefore(graph,orderindex);
		gcom = graph;
		graph.SetPosition(pos.x+graph.size.x*0.5f,pos.y-graph.size.y*1f,pos.z);
		GameObject instance = GameObject.Instantiate(obj);
		skeleton = instance.transform.Find("skeleton").GetComponent<SkeletonAnimation>();
		instance.transform.Find("hp").parent = skeleton.transform;
		skeleton.transform.localScale = scale;
		MonoComponent mono = skeleton.gameObject.AddComponent<MonoComponent>();
		mono.OnUpdate = this.Update;
		GoWrapper gw = new GoWrapper(skeleton.gameObject);
		if(graph.displayObject != null){
			graph.displayObject.Dispose();
		}
		graph.SetNativeObject(gw);
		GameObject.Destroy(instance.gameObject);
		// The target keeps the graph's current y, so MoveToTarget only walks the character
		// sideways, toward targetx.
		targetpos = new Vector3(targetx,graph.y);
		type = mht;
		switch(type){
            case MainHeroType.RUNHERO:
                AutoAction aa = new AutoAction();
                aa.greaterX = 200;
                aa.action =  () =>{
                    this.Talk("我们的口号是什么?",4);
                };
                actionlist.Add(aa);
            break;
            case MainHeroType.RUNSOLDIER:
                aa = new AutoAction();
                aa.greaterX = 500;
                // Soldiers with actionid 1 to 4 each say one part of a four-part chant when they
                // pass x = 500. Any other actionid leaves s empty, and an empty bubble is still
                // shown. The lambda captures s, so the value picked here is what Talk receives
                // later.
                string s = string.Empty;
                switch(actionid){
                    case 1:
                        s = "主！";
                        break;
                    case 2:
                        s = "公！";
                        break;
                    case 3:
                        s = "万！";
                        break;
                    case 4:
                        s = "岁！";
                        break;
                }
                aa.action =  () =>{
                    this.Talk(s,0.5f);
                };
                actionlist.Add(aa);
            break;
            case MainHeroType.RUNSPECIAL:
                // Special walkers move at 0.3 × 100 = 30 units per second instead of 100.
                speed = 0.3f;
                break;
        }
	}
	void Update(){
		// The bool cast uses Unity's destroyed-object check, so the bubble stops being
		// repositioned once WaitDispose has removed it.
		if(talkCom != null && (bool)talkCom.displayObject.gameObject){
		talkCom.position = UIControlG.GetInstance().UIToUIPoint(skeleton.transform.Find("hp").position,MainMenu.GetInstance().gcom);
     }

		// The loop walks backwards so RemoveAt does not shift entries that have not been checked
		// yet.
		for(int i= actionlist.Count-1;i>=0;i--){
            if(gcom.position.x > actionlist[i].greaterX){
                actionlist[i].action();
                actionlist.RemoveAt(i);
            }
        }
		switch(type){
			case MainHeroType.STAND:
			break;
			case MainHeroType.RUNHERO:
			break;
			case MainHeroType.RUNSOLDIER:
			break;
		}

		MoveToTarget();
	}

	public void Talk(string s,float sec){
		string resname = "talk01";
		if(type != MainHeroType.RUNHERO){
			resname = "talk02";
		}
		GObject talkobj = UIPackage.CreateObject("Lib", resname);
		MainMenu.GetInstance().gcom.AddChild(talkobj);
		talkobj.text = s;
		talkobj.displayObject.gameObject.AddComponent<WaitDispose>().StartDispose(talkobj,sec);
		talkCom = talkobj.asCom;
		talkCom.position = UIControlG.GetInstance().UIToUIPoint(skeleton.transform.Find("hp").position,MainMenu.GetInstance().gcom);
	}

	bool MoveToTarget(){
		// The distance check uses only x and y (Vector2). Within 1 unit the walk stops, and the
		// last animation set ("run") stays on.
		if(Vector2.Distance(gcom.position, targetpos)<1){
            return true;
        }
        Vector3 vec = (targetpos-gcom.position).normalized;
        if(vec.x > 0){
            skeleton.skeleton.flipX = false;
        }else{
            skeleton.skeleton.flipX = true;
        }
    

		// Step length is 100 × speed × deltaTime along the unit direction. At speed 1 and 60 fps
		// that is about 1.67 units per frame, well inside the 1-unit stop radius only once it gets
		// close.
		gcom.position+=vec*100*speed*Time.deltaTime;
		SetAniamtion("run",false,true);
		return false;
	}

	/// <summary>
	/// Restarts track 0 with animation n when n differs from the current one or when r is true.
	/// With r false, repeated calls such as MoveToTarget's per-frame "run" do not restart it. l
	/// sets looping. Track 0 must already hold an entry.
	/// </summary>
	public void SetAniamtion(string n,bool r,bool l){
		if(skeleton.state.GetCurrent(0).animation.name != n || r){
			skeleton.state.SetAnimation(0,n,l);
		}

	}

	/// <summary>
	/// Queues n as a looping animation on track 0, to start time seconds after the current entry,
	/// as Spine's AddAnimation delay works.
	/// </summary>
	public void AddAniamtion(string n,float time){
		skeleton.state.AddAnimation(0, n, true, time); 
	}

	public void Dispose(){
		if(talkCom != null){
			talkCom.Dispose();
		}
		gcom.Dispose();
	}
}
