/*
 * Each frame keeps this UI object at the UI position of a world Transform, or of a fixed world
 * point plus a local offset. When desself is set and the Transform is gone, the object destroys
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoveToWorldPos : MonoBehaviour
{
    public bool desself = false;
    public Transform taget;
    public Vector3 targetpos;
    public Vector3 offset;
    void Start()
    {
    }

    void Update()
    {
        // Unity's null comparison is also true for a target that has been destroyed.
        if (taget == null && desself)
        {
            Destroy(gameObject);
        }
        else if (taget)
        {
            transform.position = UIControl.GetInstance().WorldToUIPoint(taget);
        }
        else
        {
            transform.position = UIControl.GetInstance().WorldToUIPoint(targetpos);
            transform.localPosition += offset;
        }
    }
}
