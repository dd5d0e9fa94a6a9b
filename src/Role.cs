using UnityEngine;

//战斗单位 属性和阵营
public class Role : MonoBehaviour
{
    public Attribute attribute = new Attribute();
    public TeamType teamtype;
}
