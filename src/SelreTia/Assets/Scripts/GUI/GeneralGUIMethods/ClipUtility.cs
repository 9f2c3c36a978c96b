/*
 * Turns a clip-axis flag value into the matching rich-text tag, clipping material or panel
 * material, and applies it to text, an object tree or a hierarchy. Each method tests the combined
 * Vertical|Horizontal case first, then Horizontal, then Vertical, so a value with both bits maps
 * only to the XY variant. A non-None value with neither bit throws NotImplementedException.
 * SetChildClip walks the hierarchy recursively and hands any AutoPanel it finds to ClipPanel.
 */
using UnityEngine;
using System;
using System.Linq;

public static class ClipUtility
{
	public static string GetTextClippingTag (en_ClipTypes t_ClipType)
	{
		// None yields an empty tag, so callers can prepend the result without checking the flag
		// first.
		if (t_ClipType == en_ClipTypes.None)
			return string.Empty;
		if ((t_ClipType & (en_ClipTypes.Vertical | en_ClipTypes.Horizontal)) == (en_ClipTypes.Vertical | en_ClipTypes.Horizontal))
			return "<clipXY>";
		else if ((t_ClipType & en_ClipTypes.Horizontal) != en_ClipTypes.None)
			return "<clipX>";
		else if ((t_ClipType & en_ClipTypes.Vertical) != en_ClipTypes.None)
			return "<clipY>";
		throw new NotImplementedException ("[ClipUtility] GetTextClippingTag from : " + t_ClipType.ToStringSafe ());
	}
	
	public static string GetClipedText (string t_lp_Text, en_ClipTypes t_ClipType)
	{
		if (t_ClipType == en_ClipTypes.None)
			return t_lp_Text;
		// The prefix tag is added and any <symbols> markup is swapped for its axis-specific form;
		// for example, Horizontal turns "5<symbols>$</>" into "<clipX>5<symbolsx>$</>".
		if ((t_ClipType & (en_ClipTypes.Vertical | en_ClipTypes.Horizontal)) == (en_ClipTypes.Vertical | en_ClipTypes.Horizontal))
			return "<clipXY>" + t_lp_Text.Replace ("<symbols>", "<symbolsxy>");
		else if ((t_ClipType & en_ClipTypes.Horizontal) != en_ClipTypes.None)
			return "<clipX>" + t_lp_Text.Replace ("<symbols>", "<symbolsx>");
		else if ((t_ClipType & en_ClipTypes.Vertical) != en_ClipTypes.None)
			return "<clipY>" + t_lp_Text.Replace ("<symbols>", "<symbolsy>");
		throw new NotImplementedException ("[ClipUtility] GetClipedText from : " + t_ClipType.ToStringSafe ());
	}

	public static void ClipObject (GameObject t_Root, en_ClipTypes t_ClipType)
	{
		if (t_ClipType == en_ClipTypes.None)
			return;
		// The chosen material goes to SetChildMaterials on the root transform; None leaves
		// materials untouched.
		if ((t_ClipType & (en_ClipTypes.Vertical | en_ClipTypes.Horizontal)) == (en_ClipTypes.Vertical | en_ClipTypes.Horizontal))
			t_Root.transform.SetChildMaterials (ReferenceDictionary.GetMaterial (ReferenceDictionary.MATERIAL_KEY.CLIP_XY));
		else if ((t_ClipType & en_ClipTypes.Horizontal) != en_ClipTypes.None)
			t_Root.transform.SetChildMaterials (ReferenceDictionary.GetMaterial (ReferenceDictionary.MATERIAL_KEY.CLIP_X));
		else if ((t_ClipType & en_ClipTypes.Vertical) != en_ClipTypes.None)
			t_Root.transform.SetChildMaterials (ReferenceDictionary.GetMaterial (ReferenceDictionary.MATERIAL_KEY.CLIP_Y));
		else
			throw new NotImplementedException ("[ClipUtility] ClipObject from : " + t_ClipType.ToStringSafe ());
	}

	public static void SetChildClip (Transform parent, en_ClipTypes t_ClipType)
	{
		AutoPanel t_Panel = parent.GetComponent<AutoPanel> ();
		// A panel on the parent is clipped through ClipPanel, which throws for the combined XY
		// case, before its children are visited.
		if (t_Panel)
			ClipPanel (t_Panel, t_ClipType);
		else if (parent.childCount == 0)
			return;
		foreach (Transform tr in parent) {
			
			SpriteRenderer render = tr.gameObject.GetComponent<SpriteRenderer> ();
			// Only sprite renderers get the shared clip material; None skips the assignment, but
			// the recursion below still runs.
			if (render != null && t_ClipType != en_ClipTypes.None) {
				if ((t_ClipType & (en_ClipTypes.Vertical | en_ClipTypes.Horizontal)) == (en_ClipTypes.Vertical | en_ClipTypes.Horizontal))
					render.sharedMaterial = ReferenceDictionary.GetMaterial (ReferenceDictionary.MATERIAL_KEY.CLIP_XY);
				else if ((t_ClipType & en_ClipTypes.Horizontal) != en_ClipTypes.None)
					render.sharedMaterial = ReferenceDictionary.GetMaterial (ReferenceDictionary.MATERIAL_KEY.CLIP_X);
				else if ((t_ClipType & en_ClipTypes.Vertical) != en_ClipTypes.None)
					render.sharedMaterial = ReferenceDictionary.GetMaterial (ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
				else
					throw new NotImplementedException ("[ClipUtility] SetChildClip from : " + t_ClipType.ToStringSafe ());
			}
			// The recursion reaches every descendant, so the cost is one call per transform in the
			// hierarchy.
			SetChildClip (tr, t_ClipType);
		}
	}

	public static void ClipPanel (AutoPanel t_Panel, en_ClipTypes t_ClipType)
	{
		if (t_ClipType != en_ClipTypes.None) {
			
			if ((t_ClipType & (en_ClipTypes.Vertical | en_ClipTypes.Horizontal)) == (en_ClipTypes.Vertical | en_ClipTypes.Horizontal))
				throw new NotImplementedException ("[ClipUtility] ClipPanel from : " + t_ClipType.ToStringSafe ());
			else if ((t_ClipType & en_ClipTypes.Horizontal) != en_ClipTypes.None)
				t_Panel.panelMaterial = AutoPanel.PanelMaterial.CLIP_X;
			else if ((t_ClipType & en_ClipTypes.Vertical) != en_ClipTypes.None)
				t_Panel.panelMaterial = AutoPanel.PanelMaterial.CLIP_Y;
			else
				throw new NotImplementedException ("[ClipUtility] ClipPanel from : " + t_ClipType.ToStringSafe ());
		}
		// UpdateMaterials runs even for None, so the panel refreshes with whatever material it
		// already holds.
		t_Panel.UpdateMaterials ();
	}
}
