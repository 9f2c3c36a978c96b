/*
 * Button that, once PostAwake hooks its click, shows a tooltip for itself. It uses a bottle
 * tooltip if item is set, else a hero tooltip, else plain text when it is non-empty.
 */
using UnityEngine;

public class TooltipButtonScript : ButtonScript {

	[HideInInspector]public Bottle? item;
	[HideInInspector]public string text;
	[HideInInspector]public HeroType? hero;
	public float tooltipZ = -0.12f;

	public override void PostAwake(){
		OnClickMethod = OnClick;
	}

	private void OnClick(){
		if (item!=null){
			TooltipManager.ShowTooltip(this.gameObject,(Bottle)item,tooltipZ);
		}else if (hero!=null){
			TooltipManager.ShowTooltip(this.gameObject,(HeroType)hero,tooltipZ);
		}else if (!string.IsNullOrEmpty(text)){
			TooltipManager.ShowTooltip(this.gameObject,text,tooltipZ);
		}
	}
}
