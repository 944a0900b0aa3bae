/*
 * Method attribute that stores an enum Type in its public enumType field.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class EnumActionAttribute : PropertyAttribute {
    public Type enumType;

    public EnumActionAttribute(Type enumType) {
        this.enumType = enumType;
    }
}
