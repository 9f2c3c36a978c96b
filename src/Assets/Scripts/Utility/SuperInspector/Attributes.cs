/*
 * Marker attributes with no members, tagging methods, fields and properties; each can be applied
 * only to its one member kind.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class SuperMethodButton : System.Attribute
{
}

[AttributeUsage(AttributeTargets.Field)]
public class SuperProperty : System.Attribute
{
}

[AttributeUsage(AttributeTargets.Property)]
public class SuperLabel : System.Attribute
{
}
