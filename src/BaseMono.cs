/*
 * Gives each Unity message method an empty virtual body, so a subclass overrides only the messages
 * it needs.
 */
using UnityEngine;

//MonoBehaviour基类 Unity的消息写成虚方法 子类(MonoComponent)重写
public class BaseMono : MonoBehaviour
{
    public virtual void FixedUpdate()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void OnGUI()
    {
    }

    public virtual void OnTriggerEnter2D(Collider2D c)
    {
    }

    public virtual void OnBecameInvisible()
    {
    }

    public virtual void OnDrawGizmos()
    {
    }
}
