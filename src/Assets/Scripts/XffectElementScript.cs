/*
 * Groups Xffect components under one type. ResetXffects reactivates each one, and subclasses
 * report whether they are single-use.
 */
using UnityEngine;

public class XffectElementScript : MonoBehaviour {

	public XffectManager.XffectType	type;
	public Xft.XffectComponent[]	xffects;
	[HideInInspector]public bool 	unregistered = false;
	public bool 					useManager = true;

	public virtual bool IsSingleUse(){
		return false;
	}

	public virtual void ResetXffects(){
		for (int i = 0; i < xffects.Length; i++){
			xffects[i].Active();
		}
	}
}
