/*
 * Relays Unity messages to assignable Action fields, so plain classes such as GPanelBase and
 * UIControlG can receive per-frame callbacks and start coroutines without deriving from
 * MonoBehaviour. Each override runs the BaseMono version first, then the action if one is set. The
 * float overloads of StartCoroutine call a callback with an optional argument after a delay.
 */
using System;
using System.Collections;
using UnityEngine;

public class MonoComponent : BaseMono
{
    public Action OnFixedUpdate;
    public Action OnUpdate;
    public Action OnGUIAct;
    public Action OnGizmos;
    public Action<Collider2D> TriigerEnter2D;
    public Action BecameInvisble;

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        if (OnFixedUpdate != null)
        {
            OnFixedUpdate();
        }
    }

    public override void Update()
    {
        base.Update();
        if (OnUpdate != null)
        {
            OnUpdate();
        }
    }

    public override void OnGUI()
    {
        base.OnGUI();
        if (OnGUIAct != null)
        {
            OnGUIAct();
        }
    }

    public override void OnTriggerEnter2D(Collider2D c)
    {
        base.OnTriggerEnter2D(c);
        if (TriigerEnter2D != null)
        {
            TriigerEnter2D(c);
        }
    }

    public override void OnBecameInvisible()
    {
        base.OnBecameInvisible();
        if (BecameInvisble != null)
        {
            BecameInvisble();
        }
    }

    public override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
        if (OnGizmos != null)
        {
            OnGizmos();
        }
    }

    public void StartCoroutine(float time, Action<object> method)
    {
        // This overload passes null as the callback argument.
        StartCoroutine(WaitForSecondsCoroutineParam(time, method, null));
    }

    public void StartCoroutine(float time, Action<object> method, object param)
    {
        StartCoroutine(WaitForSecondsCoroutineParam(time, method, param));
    }

    IEnumerator WaitForSecondsCoroutineParam(float time, Action<object> method, object param)
    {
        // A delay of 0 still defers the call to the end of the current frame. Otherwise
        // WaitForSeconds uses scaled time, so a timeScale of 0 holds the call back.
        if (time == 0)
        {
            yield return new WaitForEndOfFrame();
        }
        else
        {
            yield return new WaitForSeconds(time);
        }

        method(param);
    }
}
