using UnityEngine;

/// <summary>
/// Simple health bar. Can be used at any part of other systems. It has an extra heal feature for heroes.
/// </summary>
public class SimpleHealthBar
{
	//Constants; public
	public const float BAR_Z_POSITION=-2f;
	
	//Variables; private
	private int maxValue;
	private int extraHeal;
	public bool forceDisable;
	private Element element;
	private ProgressBarInterface pbScript;
	private CheatDetectionInt value=new CheatDetectionInt(0);
	
	/// <summary>
	/// Prevents the automatic percent refresh after any action that can affect percentual view. If this variable is true, then can be used the 'pbScript.Percent' property.
	/// </summary>
	[HideInInspector]
	public bool disableAutomaticPercentUpdate;
	
	//Methods; public
	/// <summary>
	/// Main constructor.
	/// </summary>
	/// <param name="parent">The parent of the healthbar.</param>
	/// <param name="yOffset">The vertical position of the healthbar.</param>
	/// <param name="energy">Should it be a simple energy bar instead of a health bar?</param>
	/// <param name="useEnemyBar">Should it use a bar with an enemy design?</param>
	/// <param name="zPos">Override the normal Z position of the bar</param>
	public SimpleHealthBar(Transform parent, float yOffset, bool energy=false, bool useEnemyBar=false, float zPos=BAR_Z_POSITION){
		// When disabled, element and pbScript stay null. Show, Hide, Destroy, IsDestroyed and the
		// value setters check for that.
		if(IsDisabled()){
			return;
		}
		
		Create(energy, useEnemyBar);
		element.Parent=parent;
		element.LocalPosition=new Vector3(0,yOffset,zPos);
	}
	
	/// <summary>
	/// Creates a health bar controller without an actual bar, just to be initialized later.
	/// </summary>
	/// <param name='myBody'>
	/// Game object which will receive the progress bar functionality.
	/// </param>
	public SimpleHealthBar(GameObject myBody){
		if(IsDisabled()){
			return;
		}
		
		element=new Element(myBody);
		element.Name="Simple Custom Bar";
		pbScript=element.GetComponent<ProgressBarScript>();
		if(pbScript==null){
			pbScript=element.GetComponent<ProgressBarShaderScript>();
		}
		maxValue=value.Value=1;
		pbScript.Percent=1;
		Hide();
	}

	/// <summary>
	/// Creates a healthbar without body, initializable.
	/// </summary>
	/// <param name='forceDisable'>
	/// Should the bar not to be created?
	/// </param>
	/// <param name='useEnemyBar'>
	/// Should use the enemy healthbar style?
	/// </param>
	public SimpleHealthBar(bool forceDisable, bool useEnemyBar){
		// This must be assigned before IsDisabled runs. In the other constructors the field is
		// still false there, so only the gameplay type decides.
		this.forceDisable=forceDisable;
		if(IsDisabled()){
			return;
		}
		
		Create(false, useEnemyBar);
	}

	public int ExtraHeal {
		get {return extraHeal;}
		set {extraHeal=value;}
	}

	/// <summary>
	/// Gets or sets the value of the health bar. The standard value is between 0 and the MaxValue. It can receive up to this. The default value is 1, it is equivalent to 100%.
	/// </summary>
	/// <value>The value.</value>
	public int CurrentValue {
		get {
			return value.Value;
		}
		set {
			// The value is stored first and then clamped into 0..maxValue. When maxValue is 0, any
			// input ends up as 0.
			this.value.Value=value;
			if(this.value<0){
				this.value.Value=0;
			}
			if(this.value>maxValue){
				this.value.Value=maxValue;
			}
			if(pbScript==null){
				return;
			}
			// The value is still clamped here, but the percent is left for the caller to set
			// through PbScript.
			if(disableAutomaticPercentUpdate){
				return;
			}
			// This avoids dividing by zero. A zero max shows an empty bar.
			if(maxValue>0){
				pbScript.Percent=(float)this.value.Value/maxValue;
			} else {
				pbScript.Percent=0f;
			}
		}
	}

	/// <summary>
	/// Gets or sets the max value of the health bar. Extra heal is added internally to the value as well.
	/// </summary>
	/// <value>The max value.</value>
	public int MaxValue {
		get {
			return maxValue;
		}
		set {
			// ExtraHeal is added only at the moment MaxValue is set, so set ExtraHeal first. For
			// example, ExtraHeal 20 then MaxValue 100 gives 120. Changing ExtraHeal afterwards
			// leaves maxValue unchanged.
			maxValue=value+ExtraHeal;
			if(maxValue<0){
				maxValue=0;
			}
			// Lowering the max pulls the current value down to it. Raising the max never raises
			// the current value.
			if(this.value>maxValue){
				this.value.Value=maxValue;
			}
			if(pbScript==null){
				return;
			}
			if(disableAutomaticPercentUpdate){
				return;
			}
			if(maxValue>0){
				pbScript.Percent=(float)this.value.Value/maxValue;
			} else {
				pbScript.Percent=0f;
			}
		}
	}

	/// <summary>
	/// Gets a reference to the internal 'ProgressBar' script. This can be used for directly setting the percent of the bar.
	/// </summary>
	/// <value>The 'pb' script.</value>
	public ProgressBarInterface PbScript {
		get {
			return pbScript;
		}
	}
	
	/// <summary>
	/// Repositions the y offset of the bar.
	/// </summary>
	/// <param name="yOffset">The vertical position of the healthbar.</param>
	public void RepositionBarOffsetY(float yOffset){
		element.LocalY=yOffset;
	}

	/// <summary>
	/// Sets local Z of the bar.
	/// </summary>
	public float LocalZ {
		get {return element.LocalZ;}
		set {element.LocalZ=value;}
	}
	
	/// <summary>
	/// Sets local position of the bar.
	/// </summary>
	public Vector3 LocalPosition {
		get {return element.LocalPosition;}
		set {element.LocalPosition=value;}
	}
	
	/// <summary>
	/// Determines whether this instance is disabled.
	/// </summary>
	private bool IsDisabled(){
		// The gameplay type is read on every call, so the result follows later mode changes.
		return forceDisable ||
			Main.gameplayType==GameplayType.Village ||
			Main.gameplayType==GameplayType.Edit ||
			Main.gameplayType==GameplayType.View;
	}
	
	//Methods; public
	/// <summary>
	/// Initialize the specified parent, xOffset and yOffset.
	/// </summary>
	/// <param name="parent">The parent of the healthbar.</param>
	/// <param name="xOffset">The horizontal position of the healthbar.</param>
	/// <param name="yOffset">The vertical position of the healthbar.</param>
	public void Initialize(Transform parent, float xOffset, float yOffset){
		if(IsDisabled()){
			return;
		}
		element.Parent=parent;
		// This always uses the standard Z and ignores any zPos given to the constructor.
		element.LocalPosition=new Vector3(xOffset, yOffset, BAR_Z_POSITION);
	}
	
	//Methods; private
	private void Create(bool energy=false, bool useEnemyBar=false){
		if(energy){
			element=new Element(Object.Instantiate(ResourceManager.LoadStatic("GUI/Prefabs/SimpleEnergyBar")) as GameObject);
			element.Name="Simple Energy Bar";
		} else {
			element=new Element(Object.Instantiate(ResourceManager.LoadStatic("GUI/Prefabs/SimpleHealthBar")) as GameObject);
			element.Name="Simple Health Bar";
		}
		pbScript=element.GetComponent<ProgressBarScript>();
		// This falls back to the shader variant when the prefab has no ProgressBarScript.
		if(pbScript==null){
			pbScript=element.GetComponent<ProgressBarShaderScript>();
		}
		// Value and max both start at 1, so the bar starts full at 100%.
		maxValue=value.Value=1;
		pbScript.Percent=1;
		if(useEnemyBar){
			pbScript.Foreground.GetComponent<SpriteRenderer>().sprite=ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.RED_HEALTH_BAR);
		}
		// New bars start hidden until Show is called.
		Hide();
	}

	#region Additional methods
	/// <summary>
	/// Shows the healthbar.
	/// </summary>
	public void Show(){
		if(IsDisabled()){
			return;
		}
		if(element==null || element.IsDestroyed){
			return;
		}
		element.IsEnabled=true;
	}

	/// <summary>
	/// Hides the healthbar.
	/// </summary>
	public void Hide(){
		if(IsDisabled()){
			return;
		}
		if(element==null || element.IsDestroyed){
			return;
		}
		element.IsEnabled=false;
	}
	
	///<summary>
	///Sets the scale of the bar.
	///</summary>
	public void SetScale(float value){
		element.SetScaleXY=value;
	}
	
	public void NormalizeSorting(){
	}
	
	/// <summary>
	/// Gets the current percent of the bar.
	/// </summary>
	/// <value>The current percent.</value>
	public float GetPercent{
		get {
			return pbScript.Percent;
		}
	}
	
	/// <summary>
	/// Destroys this instance.
	/// </summary>
	public void Destroy(){
		if(element!=null){
			element.Destroy();
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether this instance is destroyed.
	/// </summary>
	/// <value><c>true</c> if this instance is destroyed; otherwise, <c>false</c>.</value>
	public bool IsDestroyed {
		get {
			// This is also true for a bar that was never created because it was disabled.
			return element==null || element.GetGameObject==null;
		}
	}
	
	#endregion
}
