/*
 * Property attribute that stores the enum type passed to its constructor.
 */
using UnityEngine;

public class EnumAttr : PropertyAttribute
{
    public System.Type enumType;
    public EnumAttr(System.Type enumType) { this.enumType = enumType; }
}
