/*
 * Drives one animated guard or soldier figure on a Spine skeleton. Init stores the role, graph and
 * skeleton, and hooks the per-frame Update through a MonoComponent on the skeleton's object. Each
 * frame, Update advances one timer. Moving roles wander toward random x targets, and the other
 * roles speak a fixed line in a bubble when the timer reaches its threshold. Talk spawns the
 * bubble, and Update keeps it placed at the skeleton's "hp" child.
 */
using System;
using FairyGUI;
using UnityEngine;
using Spine;
using DG.Tweening;

public enum CountryRoleType
{
    HEROMOVE,
    HEROSTAND,
    HEROATTACK,
    SOLDIERMOVE,
    SOLDIERATTACK,
    SOLDIERBAD
}

public class CountryRole
{
    public int heroid;
    private GGraph graph;
    /// <summary>
    /// Seconds since the last wander decision or speech; each frame it is compared with
    /// targetcounting.
    /// </summary>
    private float counting;
    /// <summary>
    /// Threshold in seconds. Init raises it for some roles, so their first speech comes later; for
    /// example, a soldier attacker first speaks after 15 s.
    /// </summary>
    private float targetcounting = 5;
    /// <summary>
    /// Wander target in local space. It starts at the origin, so a moving role first walks to x 0.
    /// </summary>
    private Vector3 targetpos;
    public SkeletonAnimation skeleton;
    private GComponent talkCom;
    private CountryRoleType type;

    public CountryRole ()
    {
         
    }

    public void Init (GGraph g, int id, CountryRoleType t, SkeletonAnimation s)
    {
        graph = g;
        heroid = id;
        type = t;
        skeleton = s;
        MonoComponent m = skeleton.gameObject.AddComponent<MonoComponent> ();
        // Update runs only through this hook, so a role that was never given Init never ticks.
        m.OnUpdate = Update;

        switch (t) {

            case CountryRoleType.HEROMOVE:

                    break;

                case CountryRoleType.HEROATTACK:
                    // Attacking roles start facing the opposite way from the default.
                    skeleton.skeleton.flipX = true;
                    targetcounting = 12;
                    break;

                case CountryRoleType.SOLDIERMOVE:

                    break;

                case CountryRoleType.SOLDIERATTACK:
                    skeleton.skeleton.flipX = true;
                    targetcounting = 15;
                    break;

                case CountryRoleType.SOLDIERBAD:
                    targetcounting = 8;
                    break;

            }
    }

    void Update ()
    {
        // The GameObject check fails once the bubble's object has been destroyed, so a disposed
        // bubble is not repositioned.
        if (talkCom != null && talkCom.displayObject.gameObject) {
            talkCom.position = UIControlG.GetInstance ().UIToUIPoint (skeleton.transform.Find ("hp").position, MainMenu.GetInstance ().gcom);
        }

        counting += Time.deltaTime;
        switch (type) {

            case CountryRoleType.HEROMOVE:
            case CountryRoleType.SOLDIERMOVE:

                    MoveToTarget ();
                    if (counting >= targetcounting) {
                        // After the threshold passes, a 30% roll decides whether to pick a new
                        // target. A failed roll leaves counting high, and the new threshold is at
                        // most 15 s, so the roll repeats on later frames.
                        if (UnityEngine.Random.Range (0, 100) < 30) {
                            counting = 0;
                            // The random int x is in -200..199. A pick within 50 units of the
                            // current x is dropped; for example, at x 120 a pick of 150 is ignored
                            // and the role stays put.
                            Vector3 targetpos0 = new Vector3 (UnityEngine.Random.Range (-200, 200), 0, 0);
                            if (Mathf.Abs (targetpos0.x - skeleton.transform.localPosition.x) > 50) {
                                targetpos = targetpos0;
                            }
                        }
                        targetcounting = UnityEngine.Random.Range (6f, 15f);
                    }

                    break;

                case CountryRoleType.HEROSTAND:

                    if (counting >= targetcounting) {
                        Talk ("誓死守卫主公府！", 3);
                        counting = 0;
                        targetcounting = 15;
                    }
                    break;

                case CountryRoleType.HEROATTACK:

                    if (counting >= targetcounting) {
                        Talk ("从哪来就回哪去！", 3);
                        SetAniamtion ("attack4", true, false);
                        // Queues idle on track 0, delayed by attack4's length, so the figure
                        // returns to idle after one swing.
                        skeleton.state.AddAnimation (0, "idle", true, skeleton.skeleton.data.FindAnimation ("attack4").duration);
                        counting = 0;
                        targetcounting = 20;
                    }
                    break;

                case CountryRoleType.SOLDIERATTACK:

                    if (counting >= targetcounting) {
                        Talk ("这里不欢迎你", 3);
                        counting = 0;
                        targetcounting = 20;
                    }
                    break;

                case CountryRoleType.SOLDIERBAD:

                    if (counting >= targetcounting) {
                        Talk ("让我进去瞧瞧", 3);
                        counting = 0;
                        targetcounting = 20;
                    }
                    break;

            }
    }

    public void Dispose ()
    {
        graph.Dispose ();
    }

    public void Talk (string s, float sec)
    {
        string url = "talk01";
        // Soldier roles use a different bubble component from heroes.
        if (type == CountryRoleType.SOLDIERATTACK || type == CountryRoleType.SOLDIERBAD || type == CountryRoleType.SOLDIERMOVE) {
            url = "talk02";
        }
        GObject createObj = UIPackage.CreateObject ("Lib", url);
        CountryPanel.GetInstance ().gcom.AddChild (createObj);
        createObj.text = s;
        // WaitDispose removes the bubble after sec seconds. talkCom is simply replaced by the next
        // Talk.
        createObj.displayObject.gameObject.AddComponent<WaitDispose> ().StartDispose (createObj, sec);
        talkCom = createObj.asCom;
        talkCom.position = UIControlG.GetInstance ().UIToUIPoint (skeleton.transform.Find ("hp").position, MainMenu.GetInstance ().gcom);

    }

    bool MoveToTarget ()
    {
        // Arriving within 1 unit switches run to idle once; the current-animation check stops idle
        // from restarting every frame.
        if (Vector2.Distance (skeleton.transform.localPosition, targetpos) < 1) {
            if (skeleton.state.GetCurrent (0).animation.name == "run") {
                SetAniamtion ("idle", true, true);
            }
            return true;
        } else {
            Vector3 direction = (targetpos - skeleton.transform.localPosition).normalized;
            if (direction.x > 0) {
                skeleton.skeleton.flipX = false;
            } else {
                skeleton.skeleton.flipX = true;
            }
            // Moves at 50 units per second, so crossing the whole 400-unit range takes about 8 s.
            skeleton.transform.localPosition += direction * 50 * Time.deltaTime;

            SetAniamtion ("run", false, true);
        }
        return false;
    }

    public void SetAniamtion (string n, bool r, bool l)
    {
        // Track 0 is changed only when n is not already playing, or when r forces a restart; l
        // sets looping.
        if (skeleton.state.GetCurrent (0).animation.name != n || r) {
            skeleton.state.SetAnimation (0, n, l);
        }

    }

}
