using UnityEngine;

public class GUIScript : MonoBehaviour {
	
	public const float 						VISUAL_WINDOW_CENTER = -0.55f;

	public GlobalLock 						globalLock;

	private Element 						permanentLayer;
	private Element 						conditionalLayer;
	private Element 						windowLayer;
	private Element 						dialogLayer;

	private AbstractConditionalScript 		currentScript;

	private void Awake() {
		
		if( !CoreScript.wasStartedViaLoadingScene ) return;
		
		globalLock.Init();
		
		// Create a new layer for our conditional content
		conditionalLayer															= new Element( true );
		conditionalLayer.Parent														= transform;
		conditionalLayer.LocalPosition												= new Vector3( 0, 0, 15 );
		conditionalLayer.Name														= "ConditionalLayer";
		
		//Create a prefab var
		string prefab																= null;

		// Load a prefab that di according to the gamePlay type
		switch( Main.gameplayType ) {
			case GameplayType.Village:												prefab = "GUI/Prefabs/Village"; break;
			case GameplayType.Attack:												prefab = "GUI/Prefabs/Attack"; break;
			case GameplayType.Defence:												prefab = "GUI/Prefabs/Defense"; break;
			case GameplayType.View:													prefab = "GUI/Prefabs/View"; break;
			case GameplayType.Edit:													prefab = "GUI/Prefabs/Edit"; break;
			case GameplayType.Benchmark:											prefab = "GUI/Prefabs/Benchmark" ; break;
			case GameplayType.Arena:												prefab = "GUI/Prefabs/Arena" ; break;
			default:																throw new UnityException( "Add here new gameplay type. And new layer object to the scene." );
		}
		
		// Instantiate our prefab
		Element script																= new Element( prefab );
		script.SetParent															= conditionalLayer;
		script.LocalPosition														= StaticDefinition.Vector3Zero;
		script.IsEnabled															= true;
		
		// Save the reference
		currentScript																= script.GetComponent<AbstractConditionalScript>();

		// Create a new layer for our conditional window
		windowLayer																	= new Element( true );
		windowLayer.Parent															= transform;
		windowLayer.LocalPosition													= new Vector3( 0, 0, 10 );
		windowLayer.Name															= "WindowLayer";
		windowLayer.AddComponent<WindowManager>();

		// Activate all the subelements present in the scene.
		// Need for decrease the number of lines in thr code.
		RecursiveActivation( gameObject.transform );

		// Activate the object responsible for showing dialog windows
		ElementManager.Get( "DialogWindow" ).IsEnabled = true;
		ElementManager.Get( "SyncEventShield" ).GetComponent<ServerSyncScript>().Show();
		ElementManager.Get<LogScript>( "Log" ).LoadVisibility();
	}
	
	public static void RecursiveActivation( Transform currentParent ) {

		if( currentParent.childCount == 0 ) {
			return;
		}
		
		foreach( Transform child in currentParent ) {
			
			// Check if we can cast the script on the object
			ManagedElement manScript											= child.gameObject.GetComponent<ManagedElement>();
			if( manScript != null )												manScript.ManualActivation();
			
			// Go deeper in each child
			RecursiveActivation( child );
		}
	}
	
	private void Start() {
		
		if( !CoreScript.wasStartedViaLoadingScene ) return;
		
		// Make the first layer acitve
		permanentLayer																= ElementManager.Get( "PermanentLayer" );
		permanentLayer.IsEnabled													= true;
		
		// Make the dialog layer acitve
		dialogLayer																	= ElementManager.Get( "DialogLayer" );
		dialogLayer.IsEnabled														= true;
		
		// Deactive the dialog window
		ElementManager.Get( "DialogWindow" ).IsEnabled								= false;
		
		// Init all kind of the script on our layer
		{
			ElementManager.Get<SpeechBubble>( "SpeechBubble" ).Initialize();
			ElementManager.Get<NameInput>( "NameInput" ).Activate();
			ElementManager.Get<GuildNameInput>( "GuildNameInput" ).Activate();
			ElementManager.Get<BuildingTimeBottleDialog>( "BuildingTimeBottleDialog" ).Activate();

			HUDPopupScript scr														= ElementManager.GetIfContains<HUDPopupScript>( "HUDPopup" );
			if( scr != null )														scr.Activate();
		}
		
		// Start the current conditional script
		currentScript.OnGUIScriptStart();
	}
	
	public void OnGameLoadCompleted() {
		currentScript.OnGameLoadCompleted();
	}
}
