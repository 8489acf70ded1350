/*
 * Property object restricted to the value types an analytics event can carry: int, float, bool and
 * string.
 */
using System;
using UnityEngine;

[Serializable]
public class AnalyticsProperty : PropertyObject {
    public override bool IsCompatible(Type checkType) {
        return (checkType == typeof(Int32) ||
                checkType == typeof(Single) ||
                checkType == typeof(Boolean) ||
                checkType == typeof(String));
    }
}
