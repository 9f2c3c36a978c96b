/*
 * Attribute for classes only that carries a field name as a string in FieldName, which can still
 * be set after construction.
 */
using System;
using UnityEngine;


[AttributeUsage(AttributeTargets.Class)]
public class GUIElementSize_OneDimensionAttribute : System.Attribute
{	
	public GUIElementSize_OneDimensionAttribute( string t_lp_FieldName )
	{
		FieldName = t_lp_FieldName;
	}

	public string FieldName {get;set;}
}
