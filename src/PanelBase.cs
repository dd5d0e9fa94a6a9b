/*
 * A bare panel whose Show only activates or deactivates its GameObject.
 */
using UnityEngine;

public class PanelBase
{
    public Transform transform;

    public virtual void Show(bool b)
    {
        transform.gameObject.SetActive(b);
    }
}
