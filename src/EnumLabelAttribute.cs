/*
 * Passes a header string straight to Unity's HeaderAttribute without adding any behaviour.
 */
using UnityEngine;


public class EnumLabelAttribute : HeaderAttribute
{

    public EnumLabelAttribute (string header) : base(header)
    {
    }
}
