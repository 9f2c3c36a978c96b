using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Collections.Specialized;

public class Astar : MonoBehaviour
{
	//lists
	private HybridDictionary open;
	private HashSet<Vector2> close;
	private LinkedList<AstarNode> openSortedNodes;
	private List<AstarNode> neighbours;
	
	//helpVariables
	private Vector2 neighbourCoord;
	private AstarNode currentNode;
	
	//Dictionaries
	private HybridDictionary pathsCollection; //see usage, represents one of the below dictionaries
	
	//dictionary of already counted path for arrows, bodyguards etc
	private HybridDictionary groundPaths;
	
	//dictionary of already counted path for thiefs
	private HybridDictionary groundThiefPaths;
	
	//dictionary of already counted path for destroyers
	private HybridDictionary groundDestroyerPaths;
	
	//dictionary of already counted path for witch
	private HybridDictionary groundWitchPaths;
	
	//dictionary of already counted path for flying enemies
	private HybridDictionary skyPaths;
	
	//dictionary of already counted path HOMES for enemy arrows, bodyguards etc
	private HybridDictionary groundEnemyPaths;
	
	//dictionary of already counted path HOMES for thiefs
	private HybridDictionary groundEnemyThiefPaths;
	
	//dictionary of already counted path HOMES for enemy destroyers
	private HybridDictionary groundEnemyDestroyerPaths;
	
	//dictionary of already counted path HOMES for enemy witch
	private HybridDictionary groundEnemyWitchPaths;
	
	//dictionary of already counted path HOMES for enemy flying enemies
	private HybridDictionary skyEnemyPaths;
	
	private HybridDictionary groundEnemykerPaths;
	
	//current unit which need path
	private Unit owner;
	
	//current position in coordinates, unit will move to start toward end
	private Vector2 startCoord, endCoord;
	
	//size of map
	private int Width
	{
		get
		{
			return Map.MapWidth;
		}
	}
	
	private int Height
	{
		get
		{
			return Map.MapHeight;
		}
	}
	
	private Queue<Unit> pathQueue;
	
	private static Astar instance;
	public static bool IsInitialize
	{
		get
		{
			return instance != null;
		}
	}

	void Start() 
	{
		if (instance != null)
		{
			StopCoroutine("SearchPaths");
			Destroy(instance);
		}
		instance = this;
		groundPaths = new HybridDictionary ();
		groundThiefPaths = new HybridDictionary ();
		groundDestroyerPaths = new HybridDictionary ();
		groundWitchPaths = new HybridDictionary ();
		skyPaths = new HybridDictionary ();
		groundEnemyPaths = new HybridDictionary ();
		groundEnemyThiefPaths = new HybridDictionary ();
		groundEnemyDestroyerPaths = new HybridDictionary ();
		groundEnemyWitchPaths = new HybridDictionary ();
		skyEnemyPaths = new HybridDictionary ();
		pathQueue = new Queue<Unit>();
		open = new HybridDictionary ();
		close = new HashSet<Vector2> ();
		openSortedNodes = new LinkedList<AstarNode> ();
		StartCoroutine ("SearchPaths");
	}
	
	//adding to queue
	public static void AddToQueue(Unit owner)
	{
		instance.pathQueue.Enqueue (owner);
	}
	
	//getting destination for id there is Target and Target Building from unit
	private void GetDestination()
	{
		float distBuilding = 0, distHero = 0;
		
		//if target is hero
		if(owner.Target != null)
		{
			//no target building, go to hero
			if(owner.TargetBuilding == null)
			{
				owner.TargetBuilding = null;
				instance.endCoord = new Vector2 (owner.Target.DataPosX, owner.Target.DataPosY);
				return;
			}
			
			//targeting hero, count distance to hero
			distHero = Mathf.Pow (owner.DataPosX - owner.Target.DataPosX, 2) + Mathf.Pow (owner.DataPosY - owner.Target.DataPosY, 2);
		}

		
		//if target is building
		if(owner.TargetBuilding != null)
		{
			//no target hero, go to building
			if(owner.Target == null)
			{
				instance.endCoord = new Vector2(owner.TargetBuilding.SavedPosition.x, owner.TargetBuilding.SavedPosition.y);
				return;
			}
			
			//target is building, count distance to closest position to building
			// + 1.5f - distance from the corner pos to the middle of building
			distBuilding = Mathf.Pow (Mathf.Abs(owner.DataPosX - owner.TargetBuilding.SavedPosition.x) + 1.5f, 2) + 
						   Mathf.Pow (Mathf.Abs(owner.DataPosY - owner.TargetBuilding.SavedPosition.y) + 1.5f, 2);
		}
		
		
		//pick the closer target
		if(distBuilding < distHero)
		{
			owner.Target = null;
			instance.endCoord = new Vector2 (owner.TargetBuilding.SavedPosition.x, owner.TargetBuilding.SavedPosition.y);
		}
		else
		{
			owner.TargetBuilding = null;
			instance.endCoord = new Vector2 (owner.Target.DataPosX, owner.Target.DataPosY);
		}
		
	}

	private IEnumerator SearchPaths()
	{
		int countPerFrame = 40;
		while (instance != null) {
			for(int i = 0; i < countPerFrame; i++)
			{
				if (pathQueue.Count > 0)
				{
					owner = pathQueue.Dequeue();
					searchState = 0;
					
					
					//unit is dead, skip
					if(owner.IsDead)
					{
						continue;
					}
					
					//get next target, if exist
					if(owner.TargetBuilding == null && owner.nextTargetBuilding != null)
					{
						if(!owner.nextTargetBuilding.IsDestroyed)
						{
							owner.TargetBuilding = owner.nextTargetBuilding;
						}
						owner.nextTargetBuilding = null;
					}
					
					//nustatom unita kuris reikalaus paths, jo esama estimated padetis
					
					instance.startCoord = new Vector2 (owner.DataPosX, owner.DataPosY);
					
					//gets approriate dictionary of paths
					//								if unit is homeFriendly 
					//								returns dictionary of enemy paths
					bool gotHome = owner.myHome != null;
					bool noAstar = false;
					instance.GetPathsCollection (owner.AttackType, owner.IsFriendly);
					
					//searches for paths in approriate dictionary of paths
					//if returned path = null then should search path
					AstarPath astarPath = (gotHome || owner.forceAttack) ? null : GetReadyPath ();
					if (astarPath == null)
					{
						//didn't find path, searchin
						if (gotHome)
						{
							if (owner.WaitInCamp)
							{
								instance.endCoord = owner.myHome.GetPositionOfRandomWalkableTile();
							}
							else
							{
								if (owner.Target == null || owner.Target.IsDead)
								{
									owner.Target = owner.myHome.Target;
								}
								
								
								if (owner.Target != null && !owner.Target.IsDead)
								{
									instance.endCoord = new Vector2 (owner.Target.DataPosX, owner.Target.DataPosY);
									if(owner.myHome != null)
									{
										owner.forceMoveToHome = true;
									}
								}
								else
								{
									noAstar = true;
								}
							}
						}
						else
						{
							//if there is none target hero or target building
							if ((owner.Target == null || owner.Target.IsDead) 
							    && (owner.TargetBuilding == null || owner.TargetBuilding.IsDestroyed))
							{
								//nustatom units kuriam ieskosim tikslo
								UnitManager.Instance.SetCurrentUnit = owner;

								owner.Target = UnitManager.Instance.GetClosestUnit (!owner.IsFriendly, owner.DataPosX, owner.DataPosY, owner.AttackRange);

								if (!owner.unitGoToPortal)
								{
									owner.TargetBuilding = UnitManager.Instance.GetClosestNotFriendlyBuilding(owner.DataPosX, owner.DataPosY);
								}
								else
								{
									owner.TargetBuilding = Map.FindFirstBuildingByType(Building.BUILDING_TYPE.EDITOR_PORTAL);
								}
								owner.forceAttack = false;
							}
							
							
							
							//there is no building and hero to target
							if (owner.Target == null && owner.TargetBuilding == null)
							{
								noAstar = true;
							}
							else if(owner.forceAttack)//if unit got forceAttack then he should attack forceAttackBuildingTarget
							{
								if(owner.Target == null)
								{
									endCoord = new Vector2(owner.TargetBuilding.SavedPosition.x, owner.TargetBuilding.SavedPosition.y);
								}
								else
								{
									endCoord = new Vector2 (owner.Target.DataPosX, owner.Target.DataPosY);
								}
							}
							//there are hero and building to target
							else
							{
								//count distanced and search for the closest target to attack
								//than set endCoord in that position
								instance.GetDestination();
							}
						}

						//if there is a target to move to
						if (!noAstar)
						{
							if (owner.Target != null && owner.Target.AttackType == Unit.ATTACK_TYPE.FLYING)
							{
								//kurva, jei po priesu lekia skrajunas, tai turime analizuoti kas po juo yra, ir pasidaryti atskira pathfinding logic
								//visi pametes zirkelius tas pathus is pagrindu ir norim rust kad staigas gautu po jais pathf, ir p jais tol pajudetu, kol nepasieke ju TAIGI
								//skraiste > building under > klasikinis path to building
								//1. ar po priesu yra buildingas kuris nera destro, ir ar galima erint
								Building buildingUnder = Map.GetBuilding(owner.Target.DataPosX, owner.Target.DataPosY);
								if (buildingUnder != null && !buildingUnder.IsDestroyed && !Map.IsWalkable(owner.Target.DataPosX, owner.Target.DataPosY, false))
								{
									bool isBuildingCanBeDestro = true; //1.1
									foreach (Building.BUILDING_TYPE bType in CombatLogic.GetUnDestroBuilding)
									{
										if (buildingUnder.Type == bType && bType != Building.BUILDING_TYPE.WALL)
										{
											isBuildingCanBeDestro = false;
											break;
										}
									}
									
									if (isBuildingCanBeDestro)
									{
										//2. jei buildingas destr. arba unitas neranginis, ne ai ne, klasikinis
										if (buildingUnder.Type == Building.BUILDING_TYPE.WALL || !owner.IsRanged)
										{
											//3. isaiskinam ar unitas tik sieilininku arba isaiskinam ar unitas nezino kur eiti
											if (owner.myHome == null)
											{
												//unitas tik destroyinimu uzsiimas, atiduodam buildinga target, ir pasizymim building type
												owner.Target = null;
												owner.TargetBuilding = buildingUnder;
												endCoord = new Vector2(owner.TargetBuilding.SavedPosition.x, owner.TargetBuilding.SavedPosition.y);
											}
											else
											{
												//feeder ir d.maxas stovi
												Vector2? newEnd = Map.IsAnyFreeSpaceNearPoint((int)buildingUnder.Position.x, (int)buildingUnder.Position.y);
												if (newEnd != null)
												{
													endCoord = newEnd.Value;
													owner.TargetOnBuilding = owner.Target;
												}
											}
										}
									}
								}
							}
							
							
							Unit targetTMP = owner.Target;
							Building buildingTargetTMP = owner.TargetBuilding;
							astarPath = FindPath();
							
							
							
							//didn't find path
							if (searchState == 1)
							{
								if (buildingTargetTMP == null)
								{
									owner.Target = targetTMP;
								}
								owner.nextTargetBuilding = buildingTargetTMP;
							}
							
							i += 3;
						}
						else
						{

							i--;
						}
					}

					owner.SetUnitPath (astarPath);
					ClearLists ();
					owner.forceAttack = false;
				}
				else
				{
					i = countPerFrame;
				}
			}
			
			yield return null;
		}
	}
	
	private void GetPathsCollection (Unit.ATTACK_TYPE type, bool isFriendly)
	{
		switch (type)
		{
		case Unit.ATTACK_TYPE.GROUND:
		case Unit.ATTACK_TYPE.RANGE:
			pathsCollection = isFriendly ? instance.groundPaths : instance.groundEnemyPaths;
			break;
			
		case Unit.ATTACK_TYPE.ATTACKDEF:
			pathsCollection = isFriendly ? instance.groundDestroyerPaths : instance.groundEnemyDestroyerPaths;
			break;
			
		case Unit.ATTACK_TYPE.STEAL:
			pathsCollection = isFriendly ? instance.groundThiefPaths : instance.groundEnemyThiefPaths;
			break;
			
		case Unit.ATTACK_TYPE.WITCH:
			pathsCollection = isFriendly ? instance.groundWitchPaths : instance.groundEnemyWitchPaths;
			break;
			
		case Unit.ATTACK_TYPE.FLYING:
			pathsCollection = isFriendly ? instance.skyPaths : instance.skyEnemyPaths;
			break;
			
		default:
			pathsCollection = null;
			
			break;
		}
	}
	
	//trina pathus is listo dairant jam is ju reusina path ieskom naujiems
	public static void RemoveSingle (Vector2 from, Unit.ATTACK_TYPE type, bool isFriendly)
	{
		instance.GetPathsCollection (type, isFriendly);
		if (instance.pathsCollection != null && instance.pathsCollection.Contains (from))
		{
			AstarPath start = (AstarPath) instance.pathsCollection[from];
			if (start.nextPath != null && instance.pathsCollection.Contains (start.nextPath.pathStartNode.coord))
			{
				instance.pathsCollection.Remove (start.nextPath.pathStartNode.coord);
				start.nextPath = null;
			}
		}
	}
	
	//trina pathus is listo dairant jam is ju reusina path ieskom naujiems
	public static void RemovePath (Vector2 from, Unit.ATTACK_TYPE type, bool isFriendly)
	{
		instance.GetPathsCollection (type, isFriendly);
		if (instance.pathsCollection != null && instance.pathsCollection.Contains (from))
		{
			for (AstarPath start = (AstarPath) instance.pathsCollection[from]; start != null; start = start.nextPath)
			{
				instance.pathsCollection.Remove (start.pathStartNode.coord);
			}
		}
	}
	
	//cleans lists for another using
	private void ClearLists ()
	{
		openSortedNodes.Clear ();
		open.Clear ();
		close.Clear ();
	}
	
	//gets already ready counted path and returns it
	private AstarPath GetReadyPath()
	{
		return pathsCollection.Contains(startCoord) ? (AstarPath) pathsCollection[startCoord] : null;
	}

	//get path
	int searchState = 0;
	float firstSearchF = 0f;
	bool wallDestro = false;
	private AstarPath GetPath (bool save)
	{
		//tikrina ar jau ejo buildingo siena reikia nunaikinti
		if (searchState == 2)
		{
			RemovePath (startCoord, owner.AttackType, owner.IsFriendly);
		}
		else if (wallDestro)
		{
			firstSearchF = currentNode.f;
			//tikrina kurios sienos reikia nunaikinti
			AstarNode siena = null;
			for (AstarNode node = currentNode; node != null; node = node.parentNode)
			{
				int x = (int)node.coord.x;
				int y = (int)node.coord.y;
				if (Map.GetBuildingTypeOnPosition(x, y) == Building.BUILDING_TYPE.WALL && !Map.IsBuildingDestro(x, y))
				{
					siena = node;
				}
			}
			
			if (siena != null)
			{
				currentNode = siena;
				searchState = 1;
				owner.Target = null;
				owner.TargetBuilding = Map.GetBuilding((int)currentNode.coord.x, (int)currentNode.coord.y);
			}
		}

		AstarPath lastNode = null, currentStart = null;
		AstarNode firstNode = currentNode;
		float gValue = currentNode.g;
		if (pathsCollection.Contains (currentNode.coord) && save)
			gValue = ((AstarPath) pathsCollection[currentNode.coord]).g;

		float lastG = gValue; //g from current node to the last node
		LinkedList<AstarPath> newpaths = new LinkedList<AstarPath> ();
		
		while (currentNode != null)
		{
			gValue -= lastG;
			
			//check if path already saved
			if (pathsCollection.Contains (currentNode.coord) && save)
			{
				currentStart = (AstarPath) pathsCollection[currentNode.coord];
				newpaths.Clear ();
			}
			else
			{
				currentStart = new AstarPath (owner.TargetBuilding, owner.Target, currentNode, lastNode, gValue);
				if (save)
					newpaths.AddLast (currentStart);
			}
			lastG = currentStart.pathStartNode.g;
			gValue += lastG;
			

			currentNode = currentNode.parentNode;
			lastNode = currentStart;
		}
		
		for (LinkedListNode<AstarPath> n = newpaths.First; n != null; n = n.Next)
		{
			pathsCollection.Add (n.Value.pathStartNode.coord, n.Value);
		}
		
		currentNode = firstNode;
		return currentStart;
	}
	
	
	//find path for flying units
	private AstarPath FindPathSky ()
	{	
		return new AstarPath (owner.TargetBuilding, owner.Target, startCoord, endCoord);
	}
	
	//finding
	private bool isRangeUnitFindWay = false;

	private AstarPath FindPath ()
	{
		isRangeUnitFindWay = false;
		wallDestro = false;
		bool ignorelowObs = false;
		if (owner.IsRanged || (owner.TargetOnBuilding != null && owner.myHome != null))
		{
			ignorelowObs = true;
		}
		
		if (owner.Target != null && !Map.IsWalkable((int)endCoord.x, (int)endCoord.y, ignorelowObs))
		{ 
			endCoord = startCoord;
		}		
		
		//end target isn't in borders or the path to building was taken, but it isn't walkable, theres error
		if (!Map.IsInBorders((int)endCoord.x, (int)endCoord.y) || 
		    (owner.TargetBuilding == null && (!Map.IsWalkable((int)endCoord.x, (int)endCoord.y, ignorelowObs))))
		{
			return null;
		}
		
		
		//checks if save path in collection
		bool save = (owner.Target != null && owner.TargetOnBuilding == null) || owner.TargetBuilding != null;
		
		
		//add start node
		currentNode = new AstarNode (startCoord, endCoord);
		open.Add (currentNode.coord, currentNode.f);
		openSortedNodes.AddFirst(currentNode);

		//loop which ends when open list is empty or found path to end
		while (open.Count > 0)
		{
			currentNode = openSortedNodes.Last.Value;

			//getpath
			if (searchState == 2 && firstSearchF < currentNode.f)
			{
				return null;
			}
			openSortedNodes.RemoveLast();

			if (currentNode.coord == endCoord || (pathsCollection.Contains(currentNode.coord) && save && 
			    ((AstarPath)pathsCollection[currentNode.coord]).g == currentNode.h))
			{
				return this.GetPath (save);
			}

			neighbours = new List<AstarNode> (); // list for neighours
			if (currentNode.parentNode == null)
			{
				GetNeighbours_NoParent (); //gettin neighbours
			}
			else
			{
				GetNeighbours_Parent (); //gettins neighbours
			}

			foreach (AstarNode node in neighbours)
			{
				//if isn't in close list
				if (!close.Contains (node.coord))
				{
					//if is in open list
					if (open.Contains (node.coord))
					{
						//if now f was better then it was, and put it back in to open list
						if ((float)open[node.coord] > node.f)
						{
							open[node.coord] = node.f;
							openSortedNodes.Remove(node);
							PutToOpen(node);
						}
					}
					else //put into open
					{
						open.Add (node.coord, node.f);
						PutToOpen(node);
					}
				}
			}
			
			close.Add (currentNode.coord); //put current node into close
			open.Remove (currentNode.coord); //remove it from open
			
			//check if currentnode is fastest path to end or not
			if (currentNode.coord == endCoord || (pathsCollection.Contains(currentNode.coord) && save && 
			    ((AstarPath)pathsCollection[currentNode.coord]).g == currentNode.h))
			{
				return this.GetPath (save);
			}
		}
		return null; //couldn't find path
	}

	private void PutToOpen(AstarNode node)
	{
		for (LinkedListNode<AstarNode> lln = openSortedNodes.First; lln != null; lln = lln.Next)
		{
			if (lln.Value.f <= node.f)
			{
				openSortedNodes.AddBefore(lln, node);
				return;
			}
		}
		
		openSortedNodes.AddLast(node);
	}

	private void AddNeighbour_NoParent (float g)
	{
		int neiX = (int)neighbourCoord.x;
		int neiY = (int)neighbourCoord.y;
		if (Map.IsInBorders (neiX, neiY))
		{
			if(isRangeUnitFindWay)
			{
				return;
			}

			//if flying unit jump over enemy hero then we should block it 
			//to not to pick his target position
			if(owner.AttackType == Unit.ATTACK_TYPE.FLYING)
			{
				if(Map.GetBuildingTypeOnPosition(neiX, neiY) == Building.BUILDING_TYPE.EDITOR_NO_SPAWN_WALK_FLY)
				{
					return;
				}

				neighbours.Add (new AstarNode (neighbourCoord, endCoord, currentNode, g));
			}
			else if (Map.IsBuilding(neiX, neiY) && !Map.IsBuildingDestro(neiX, neiY))
			{
				bool jump = false;
				if (!owner.CanJump)
				{
					if (searchState == 0 && Map.GetBuildingTypeOnPosition(neiX, neiY) == Building.BUILDING_TYPE.WALL)
					{
						wallDestro = true;
						neighbours.Add (new AstarNode (neighbourCoord, endCoord, currentNode, 
						                               g * (1.0f + 10 * (Map.GetBuilding(neiX, neiY).PercentHealth))));
						return;
					}
				}
				else if (Map.GetBuildingTypeOnPosition(neiX, neiY) == Building.BUILDING_TYPE.WALL)
				{
					//jei gali soktis, padidinam g
					//kad bet kuri kita kryptem buit pigiau nukeliauti neigu per siena
					g *= 1.5f;
					jump = true;
				}
				
				//jei einam istrizai per buildinga, reikia patikrint ar jis nebus tarp unito ir buildingo
				if (g == 1.4f)
				{
					int currX = (int)currentNode.coord.x;
					int currY = (int)currentNode.coord.y;
					if (Map.CompareBuilding(currX, currY, neiX, neiY))
					{
						return;
					}
				}
				
				if (owner.myHome != null)
				{
					if (Map.GetBuilding(neiX, neiY).GS_BuildingID != owner.myHome.GS_BuildingID)
					{
						g += ChangeGValueNearBuilding ( 
						                               Map.GetBuilding (neiX, neiY).Type, 1.0f);
					}
				}
				else
				{
					g += ChangeGValueNearBuilding ( 
					                               Map.GetBuilding (neiX, neiY).Type, 1.0f);
				}
				

				//also it's walkable than we add node to path, or we jump that is jump
				if (Map.IsWalkable(neiX, neiY) || jump || ((owner.TargetBuilding != null) && (Map.CompareBuilding((int)endCoord.x, (int)endCoord.y, neiX, neiY))))
				{
					if(!jump)
					{
						CheckForRange(neiX, neiY);
					}
					neighbours.Add(new AstarNode (neighbourCoord, endCoord, currentNode, g, jump));
				}
			}
			else //if there no building add neighbour
			{
				CheckForRange(neiX, neiY);
				neighbours.Add (new AstarNode (neighbourCoord, endCoord, currentNode, g));
			}
		}
	}

	private void CheckForRange(int neighbourX, int neighbourY)
	{
		if(owner.IsRanged && !owner.WaitInCamp)
		{
			float diffX = neighbourX - endCoord.x;
			float diffY = neighbourY - endCoord.y;
			float radius = owner.AttackRange;
			if(diffX * diffX + diffY * diffY <= radius * radius)
			{
				isRangeUnitFindWay = true;
				endCoord = new Vector2(neighbourX, neighbourY);
			}
		}
	}
	
	
	private float ChangeGValueNearBuilding(Building.BUILDING_TYPE bType, float addValue)
	{
		switch (bType)
		{
		case Building.BUILDING_TYPE.WALL:
		case Building.BUILDING_TYPE.MOAT:
		case Building.BUILDING_TYPE.DECORATION_TYPE4:
		case Building.BUILDING_TYPE.FARM:
		case Building.BUILDING_TYPE.HERO_PLATFORM:
		case Building.BUILDING_TYPE.EDITOR_PORTAL:
		addValue = 0.0f;
		break;
		default: break;
		}
		return addValue;
	}

	private void AddNeighbour_Parent (float g)
	{
		if (currentNode.parentNode.coord != neighbourCoord)
		{
			AddNeighbour_NoParent (g);
		}
	}
	
	private void GetNeighbours_NoParent ()
	{
		//upper
		neighbourCoord = new Vector2 (currentNode.coord.x - 1, currentNode.coord.y);
		if (neighbourCoord.x >= 0)
		{
			AddNeighbour_NoParent (1);
		}

		//lower
		neighbourCoord = new Vector2 (currentNode.coord.x + 1, currentNode.coord.y);
		if (neighbourCoord.x < Width)
		{
			AddNeighbour_NoParent (1);
		}
		
		//left
		neighbourCoord = new Vector2 (currentNode.coord.x, currentNode.coord.y - 1);
		if (neighbourCoord.y >= 0)
		{
			AddNeighbour_NoParent (1);
		}
		
		//right
		neighbourCoord = new Vector2 (currentNode.coord.x, currentNode.coord.y + 1);
		if (neighbourCoord.y < Height)
		{
			AddNeighbour_NoParent (1);
		}
		
		
		//upper left
		neighbourCoord = new Vector2 (currentNode.coord.x - 1, currentNode.coord.y + 1);
		if (neighbourCoord.x >= 0 && neighbourCoord.y < Height)
		{
			AddNeighbour_NoParent (1.4f);
		}
		
		//lower right
		neighbourCoord = new Vector2 (currentNode.coord.x + 1, currentNode.coord.y - 1);
		if (neighbourCoord.x < Width && neighbourCoord.y >= 0)
		{
			AddNeighbour_NoParent (1.4f);
		}
		
		//upper right
		neighbourCoord = new Vector2 (currentNode.coord.x - 1, currentNode.coord.y - 1);
		if (neighbourCoord.x >= 0 && neighbourCoord.y >= 0)
		{
			AddNeighbour_NoParent (1.4f);
		}
		
		//lower left
		neighbourCoord = new Vector2 (currentNode.coord.x + 1, currentNode.coord.y + 1);
		if (neighbourCoord.x < Width && neighbourCoord.y < Height)
		{
			AddNeighbour_NoParent (1.4f);
		}
	}
	
	private void GetNeighbours_Parent ()
	{
		//upper
		neighbourCoord = new Vector2 (currentNode.coord.x - 1, currentNode.coord.y);
		if (neighbourCoord.x >= 0)
		{
			AddNeighbour_Parent (1);
		}
		
		//lower
		neighbourCoord = new Vector2 (currentNode.coord.x + 1, currentNode.coord.y);
		if (neighbourCoord.x < Width)
		{
			AddNeighbour_Parent (1);
		}
		
		//left
		neighbourCoord = new Vector2 (currentNode.coord.x, currentNode.coord.y - 1);
		if (neighbourCoord.y >= 0)
		{
			AddNeighbour_Parent (1);
		}
		
		//right
		neighbourCoord = new Vector2 (currentNode.coord.x, currentNode.coord.y + 1);
		if (neighbourCoord.y < Height)
		{
			AddNeighbour_Parent (1);
		}
		
		//upper left
		neighbourCoord = new Vector2 (currentNode.coord.x - 1, currentNode.coord.y + 1);
		if (neighbourCoord.x >= 0 && neighbourCoord.y < Height)
		{
			AddNeighbour_Parent (1.4f);
		}

		//lower right
		neighbourCoord = new Vector2 (currentNode.coord.x + 1, currentNode.coord.y - 1);
		if (neighbourCoord.x < Width && neighbourCoord.y >= 0)
		{
			AddNeighbour_Parent (1.4f);
		}
		
		//upper right
		neighbourCoord = new Vector2 (currentNode.coord.x + 1, currentNode.coord.y + 1);
		if (neighbourCoord.x < Width && neighbourCoord.y < Height)
		{
			AddNeighbour_Parent (1.4f);
		}
		
		//lower left
		neighbourCoord = new Vector2 (currentNode.coord.x - 1, currentNode.coord.y - 1);
		if (neighbourCoord.x >= 0 && neighbourCoord.y >= 0)
		{
			AddNeighbour_Parent (1.4f);
		}
	}
}
