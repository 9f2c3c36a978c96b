/*
 * Drives a scripted tutorial cutscene as a per-frame stage machine. Waypoint objects register
 * themselves by name in a static dictionary. Each stage starts units along named waypoints, and
 * their completion callbacks chain the next waypoint, camera move or speech message. Stage 1 waits
 * one second, launches all the chained movement and then parks in stage 2 until the last callback
 * of Thor's first dialogue sets stage 3. Stage 3 queues the final scene once and parks in stage 4.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialScenarioScript : MonoBehaviour
{
	public static TutorialScenarioScript instance;

	public bool showDebugs;

	public UnitsAnimation[] pleaseAnimateMe;
	public UnitsAnimation thor;
	public UnitsAnimation thief;
	public UnitsAnimation magni;
	public UnitsAnimation follower1;
	public UnitsAnimation follower2;
	public UnitsAnimation follower3;

	public SmoothCameraScript cam;

	public GameObject fadeIn;

	public TutorialScenarioSpeech speech;

	public Transform camPoint_TownHall;
	public Transform camPoint_DeadBiggy;

	public GameObject deadBiggy;
	public GameObject veryDeadBiggy;
	public GameObject deadParticle;
	public EasingComponent deadBiggyShake;

	private uint stage;
	private float timer;

	/// <summary>
	/// Static, so it outlives this instance; names must be unique because Add throws on a
	/// duplicate, and every name started below must be registered before its stage runs.
	/// </summary>
	private static Dictionary<string, ScenarioWaypointScript> waypoints = new Dictionary<string, ScenarioWaypointScript>();

	private void Awake()
	{
		// Sets the shared instance and prepares the updater and delayed-call helpers that Update
		// and the stage callbacks rely on.
		instance = this;
		fadeIn.SetActive(true);
		AutoUpdater.Create();
		DelayDelegate.Create();
	}
	private void Start ()
	{
		foreach(var unit in pleaseAnimateMe)
			unit.LocalStart();
	}

	private void Update ()
	{
		AutoUpdater.Update();

		foreach(var unit in pleaseAnimateMe)
			unit.Animate();

		// Counts seconds since the last reset; only stage 1 reads it.
		timer += Time.deltaTime;

		switch(stage)
		{
		case 0: // INIT - Animacje straznikow + zaczynamy wejscie podwladnych
			StartWaypoint("Thief Be Stealin",thief,null);
			StartWaypoint("Magni Has Fun",magni,null);

			// Moving straight to stage 1 makes this block run on the first frame only; the fade-in
			// easing starts here.
			stage = 1;
			timer = 0;
			fadeIn.GetComponent<EasingComponent>().enabled = true;
			break;
		case 1: // WEJSCIE PODWLADNYCH (wszyscy prócz Thora)
			if(timer >= 1f)
			{
				// Stage 2 does nothing, so the scene waits there until the callback on Thor's
				// third dialogue message sets stage 3.
				stage = 2;
				timer = 0;
				
				StartWaypoint("Follower1 End",follower1,()=>{ 
					follower1.CurrentAnimationState = AUnitsAnimation.State.Idle;
					follower1.CurrentAnimationDirection = AUnitsAnimation.Direction.FrontRight;
				});

				StartWaypoint("Follower2 End",follower2,()=>{ 
					follower2.CurrentAnimationState = AUnitsAnimation.State.Idle;
				});

				StartWaypoint("Follower3 Look",follower3,()=>{ 
					
					StartWaypoint("Follower3 Wait",follower3,()=>{ 
						
						StartWaypoint("Follower3 End",follower3,()=>{ 
							follower3.CurrentAnimationState = AUnitsAnimation.State.Idle; 
							follower3.CurrentAnimationDirection = AUnitsAnimation.Direction.TopRight; 
						});
					});
				});

				// Camera follow starts half a second after Thor reaches this waypoint; the thief's
				// chain and Thor's first dialogue then run side by side once he reaches the next
				// one.
				StartWaypoint ("Begin Camera Follow", thor, () =>
				{
					DelayDelegate.Add(0.5f,()=>{
						cam.target = thor.transform;
					});

					StartWaypoint ("Thor Triggers Thief", thor, () =>
					{
						StartWaypoint ("Thief Look at Thor A", thief, () =>{
							StartWaypoint ("Thief Look at Thor B", thief, () =>{
								StartWaypoint ("Thief Look at Thor C", thief, () =>{
									StartWaypoint ("Change Thief Layer", thief, () =>{
										StartWaypoint ("Runaway Thief", thief, null);
									});
								});
							});
						});

						StartWaypoint ("Thor's First Dialogue", thor, () =>
					    {
							cam.target = camPoint_TownHall;
							thor.CurrentAnimationState = AUnitsAnimation.State.Idle;

							speech.AddMessage(CommonReferences.EAvatar.Thor,"Thor","Lorem ipsum dolor sit amet, consectetur adipiscing elit. Maecenas sit amet nulla at augue lobortis lobortis. Praesent non leo ullamcorper, volutpat odio a, elementum orci. Sed a euismod enim. Aenean consequat orci non iaculis consequat.");
							speech.AddMessage(null,"<premiumAnimation2>???","<premiumAnimation2>GOARRAUUUUU~~!");
							// The speech box runs this callback when the player dismisses this
							// fully shown message, which moves the scene on to stage 3.
							speech.AddMessage(CommonReferences.EAvatar.Thor,"Thor","Fuk. (...) Lorem ipsum dolor sit amet, consectetur adipiscing elit. Maecenas sit amet nulla at augue lobortis lobortis.",()=>{
								timer = 0;
								stage = 3;
							});
						});
					});
				});
			}
			break;
		case 2:
			break;
		case 3:
			// Advancing to stage 4 first means this setup is queued exactly once.
			stage = 4;
			cam.target = camPoint_DeadBiggy;

			StartWaypoint("Thor To Biggy",thor,()=>{
				thor.CurrentAnimationState = AUnitsAnimation.State.Idle;
				thor.CurrentAnimationDirection = AUnitsAnimation.Direction.Left;

				speech.AddMessage(CommonReferences.EAvatar.Thor,"Thor","Biggy, u liv? Hu did dis?!");
				speech.AddMessage(CommonReferences.EAvatar.Biggy,"Biggy","Uhh...");
				speech.AddMessage(CommonReferences.EAvatar.Biggy,"Biggy","It was.. <premiumAnimation2>Bobek</>.. The son of <premiumAnimation2>Nidhogg</>..");
				speech.AddMessage(CommonReferences.EAvatar.Thor,"Thor","<premiumAnimation2>Bobek</>! Impossiburu!");
				speech.AddMessage(null,"<premiumAnimation2>Bobek","<premiumAnimation2>GOARRAUUUUU~~!");
				// Once this line is dismissed Biggy shakes, 0.5 s later swaps to the dead sprite,
				// and 1 s after that Thor's last line is queued.
				speech.AddMessage(CommonReferences.EAvatar.Biggy,"Biggy","T.. Thor.. s.. sa.. sayonara onii-chan..",()=>{
					deadBiggyShake.enabled = true;
					deadParticle.SetActive(true);

					DelayDelegate.Add(0.5f,()=>{
						deadBiggy.SetActive(false);
						veryDeadBiggy.SetActive(true);
						DelayDelegate.Add(1f,()=>{
							speech.AddMessage(CommonReferences.EAvatar.Thor,"Thor","Rest In Pepperoni, Biggy. [*] ;(");
						});
					});
					
				});
			});
			break;
		case 4:
			break;
		}
	}

	/// <summary>
	/// Looks up the registered waypoint by name, throwing KeyNotFoundException if it is absent, and
	/// hands it the unit and callback through Apply.
	/// </summary>
	private void StartWaypoint(string name, UnitsAnimation target, SimpleDelegate onComplete)
	{
		waypoints[name].Apply(target,onComplete);
	}

	public static void RegisterWaypoint(ScenarioWaypointScript sws)
	{
		waypoints.Add(sws.name,sws);
	}
}
