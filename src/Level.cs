/*
 * Builds the dungeon as a grid of Room prefabs keyed by Point2D, where cell (x,y) sits at world
 * (x*10, 0, y*10), and then places the players. StartGame runs the steps in this order: the
 * 40-cell ring at ±5, the 9x9 inside, end caps on open ring sides, removal of rooms outside the
 * largest linked group, dead-end caps, four spawn points, the players, and finally a chest where a
 * random player dies. Each cell takes a random prefab whose sides agree with neighbours already
 * placed, so the placement order shapes the layout. The map dictionary is the record of placed
 * rooms.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Integer grid cell with value equality. Up, Down, Right and Left are the unit steps that Level
/// puts in its dirs array.
/// </summary>
public struct Point2D
{
	public int x;
	public int y;
	
	public Point2D(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	public static Point2D Up{ get{ return new Point2D(0, 1);  } }
	public static Point2D Down { get { return new Point2D(0, -1); } }
	public static Point2D Right { get { return new Point2D(1, 0); } }
	public static Point2D Left { get { return new Point2D(-1, 0); } }

	/// <summary>
	/// Rounded Euclidean length. For example, (3,4) gives 5, and (1,1) gives 1 because 1.414 rounds
	/// down.
	/// </summary>
	public int Length
	{
		get
		{
			float dis = new Vector3(x, 0, y).magnitude;
			return Mathf.RoundToInt(dis);
		}
	}
	
	/// <summary>
	/// Distinct points such as (1,0) and (0,10) share the hash 10, but Dictionary and HashSet still
	/// tell them apart through Equals.
	/// </summary>
	public override int GetHashCode ()
	{
		return x * 10 + y;
	}
	
	public override bool Equals (object obj)
	{
		Point2D other = (Point2D)obj;
		return this == other;
	}
	
	public static bool operator ==(Point2D a, Point2D b)
	{
		return a.x == b.x && a.y == b.y;
	}
	
	public static bool operator !=(Point2D a, Point2D b)
	{
		return a.x != b.x || a.y != b.y;
	}
	
	public static Point2D operator +(Point2D a, Point2D b)
	{
		return new Point2D(a.x + b.x, a.y + b.y);
	}
	
	public static Point2D operator *(Point2D a, int scalar)
	{
		return new Point2D(a.x * scalar, a.y * scalar);
	}
}

public class Level : MonoBehaviour 
{
    enum TileState
    {
        None,
        Open,
        Close,
    }

    /// <summary>
    /// Cells are MAP_SIZE world units apart. HALF_SIZE bounds the generated grid to -5..5 on each
    /// axis, and caps may land one cell beyond that.
    /// </summary>
    const int MAP_SIZE = 10;
	const int HALF_SIZE = 5;
    [SerializeField] Room[] rooms;
    /// <summary>
    /// Indexed in dirs order (Up, Down, Right, Left). FillOuter and CreateDeadEnd choose an entry
    /// by direction.
    /// </summary>
    [SerializeField] Room[] endCaps;
    
    
    [Header("Specials")]
    [SerializeField] Room rightEnd;
    [SerializeField] Room leftEnd;
    [SerializeField] Room topEnd;
    [SerializeField] Room botEnd;
    
    [SerializeField] Room topRight;
    [SerializeField] Room topLeft;
    [SerializeField] Room botRight;
    [SerializeField] Room botLeft;

    [SerializeField]
    GameObject[] playerPrefabs;
    [SerializeField]
    GameObject ghostPrefab;
    [SerializeField]
    Chest chestPrefab;
    [SerializeField]
    GameObject endDoorPrefab;
    public GameObject mapCamera;
    public GameObject winCondition;
    /// <summary>
    /// Every placed room, keyed by cell. RemoveEmptyCircuits deletes entries and destroys their
    /// objects.
    /// </summary>
    Dictionary<Point2D, Room> map = new Dictionary<Point2D, Room>();
    /// <summary>
    /// Ring cells in the order GenerateOuter made them, later walked by FillOuter.
    /// </summary>
    List<Point2D> outerPoints = new List<Point2D>();
    List<Point2D> spawnPoints = new List<Point2D>();
    /// <summary>
    /// Cells where no prefab fitted. StartGame retries them as dead ends.
    /// </summary>
    List<Point2D> errorPoints = new List<Point2D>();
    
    List<Vector3> doorPositions = new List<Vector3>();

    //Access the doors
    public bool CreateDoor(Vector3 pos)
    {
        // Only the first request for a given position returns true; later equal positions return
        // false and are not stored again.
        if (doorPositions.Contains(pos)) return false;

        doorPositions.Add(pos);
        return true;
    }
    
    public void SpawnEndDoor(){
    	// Needs at least one object tagged EndDoorSpawn. The door takes that object's position and
    	// rotation.
    	GameObject[] endDoorLocations = GameObject.FindGameObjectsWithTag("EndDoorSpawn");//There should be multiple locations
    	Transform chosenLocation = endDoorLocations[Random.Range(0, endDoorLocations.Length)].transform;
    	Instantiate(endDoorPrefab, chosenLocation.position, chosenLocation.rotation);
    }

    /// <summary>
    /// Every GetIsDirOpen, GetIsInverseOpen and endCaps lookup in this class uses this index order:
    /// 0 Up, 1 Down, 2 Right, 3 Left. i^1 therefore gives the opposite direction.
    /// </summary>
    Point2D[] dirs = 
    {
        Point2D.Up,
        Point2D.Down,
        Point2D.Right,
        Point2D.Left
    };

    public void StartGame() {
        // Logs the UnityEngine.Random seed that the whole layout is drawn from.
        Debug.Log( Random.seed );
        Debug.Log("At Game Scene");
        // The ring is built first, so inner cells along the edge are matched against ring rooms.
        GenerateOuter();
        
        GenerateInner();

        mapCamera.camera.enabled = true;
        foreach(Point2D p in outerPoints)
        {
            // Caps any open side of a ring room that faces an empty cell.
            FillOuter(p);
        }
        
        // This runs before the dead-end passes, so caps are only added next to rooms that survive.
        RemoveEmptyCircuits();

        // The keys are copied because CreateDeadEnds adds to map, and changing a Dictionary while
        // enumerating its keys throws.
        List<Point2D> keys = new List<Point2D>( map.Keys );
        foreach( Point2D key in keys )
        {
            CreateDeadEnds(key);
        }
        

        // A failed cell is capped if a neighbour opens toward it. If CreateDeadEnds already filled
        // it, nothing changes.
        foreach( Point2D p in errorPoints )
        {
            CreateDeadEnd( p );
        }

        // Spawn order is up-right, up-left, down-right, down-left, and player i starts in
        // spawnPoints[i].
        CreateSpawnPoint(Point2D.Up + Point2D.Right);
        
        CreateSpawnPoint(Point2D.Up + Point2D.Left);
    
        CreateSpawnPoint(Point2D.Down + Point2D.Right);
        CreateSpawnPoint(Point2D.Down + Point2D.Left);
        

        List<GameObject> players = new List<GameObject>();
        // Needs four spawn points and at least four playerPrefabs. Each player stands at its
        // room's origin.
        for( int i = 0; i < 4; i++ ) {
            Vector3 spawnPos = new Vector3( spawnPoints[i].x * MAP_SIZE, 0.0f, spawnPoints[i].y * MAP_SIZE );
            GameObject player = Instantiate( playerPrefabs[i], spawnPos, playerPrefabs[i].transform.rotation ) as GameObject;
            TestMultiplayer p = player.GetComponent<TestMultiplayer>();
            p.playerNum = i;
            p.SetMap();
            players.Add( player );
            
        }
        GameObject chosenPlayer = players[Random.Range(0, players.Count)];
        // The position is read now, so the chest appears where the player started, not where it
        // stands a second later.
        StartCoroutine(KillPlayer(chosenPlayer, chosenPlayer.transform.position));
        Instantiate(winCondition);
    }
    
    
    IEnumerator KillPlayer(GameObject player, Vector3 position){
    	yield return new WaitForSeconds(1);
    	player.GetComponent<TestMultiplayer>().KillPlayer();
		// The chest keeps its prefab rotation at height 0.8.
		Instantiate(chestPrefab, new Vector3(position.x, 0.8f, position.z), chestPrefab.transform.rotation);
    }
    
	void CreateSpawnPoint(Point2D dir)
	{
        // Collects every room in the 45-degree wedge around dir. There must be at least one, or
        // the [0] index below throws.
        List<Point2D> spawnAreaPoints = new List<Point2D>();
        //Searches the map and adds any points that are in the spawn direction to the list above
        foreach (Point2D p in map.Keys) {
			if (IsInSpawnArea(p, dir)) {
				spawnAreaPoints.Add(p);
			}
		}

		//Gets a random point in map points and assigns it randomly
		Point2D selected = spawnAreaPoints[0];
		// Each candidate rolls -5 to 4 and replaces the choice only by beating the best roll so
		// far, which starts at 0. For example, rolls 2, 1, 4 pick the third candidate; if no roll
		// is above 0, the first candidate stays.
		int champ = 0;
		for (int i = 0; i < spawnAreaPoints.Count; i++) {
			int rand = Random.Range(-5, 5);
			if (rand > champ) {
				selected = spawnAreaPoints[i];
				champ = rand;
			}
		}
		
		spawnPoints.Add(selected);
	}
	
	//Gets the area the vector is in, 45 degrees is the plane/spawn direction
	bool IsInSpawnArea(Point2D point, Point2D dir)
	{
		// For example, (3,1) is about 18 degrees from dir (1,1) and counts, while (-1,3) is about
		// 63 degrees away and does not.
		Vector3 point3D = new Vector3(dir.x, 0, dir.y);
		Vector3 point3DRef = new Vector3(point.x, 0, point.y);

		return Vector3.Angle(point3D, point3DRef) < 45.0f;
	}
		
	void RemoveEmptyCircuits() {
		// Keeps only the biggest group of rooms linked through matching openings. Every key starts
		// a walk, but visited is shared, so a key already reached yields an empty list. The
		// longest list wins, and the earliest one wins a tie.
		List<List<Point2D>> circuits = new List<List<Point2D>>();
		HashSet<Point2D> visited = new HashSet<Point2D>();

		foreach( Point2D key in map.Keys ) {
			List<Point2D> circuit = new List<Point2D>();
			BuildCircuit( key, circuit, visited );
			circuits.Add( circuit );
		}

		List<Point2D> longestCircuit = circuits[0];
		for( int i = 1; i < circuits.Count; i++ ) {
			if( circuits[i].Count > longestCircuit.Count ) {
				longestCircuit = circuits[i];
			}
		}
		// Removals are gathered first because map cannot change while its keys are enumerated.
		List<Point2D> removes = new List<Point2D>();
		foreach( Point2D key in map.Keys ) {
			if( !longestCircuit.Contains( key ) ) {
				removes.Add( key );
			}
		}

		foreach( Point2D remove in removes ) {
			Destroy( map[remove].gameObject );
			map.Remove( remove );
		}
	}

	/// <summary>
	/// Depth-first walk from start. A step in direction i needs both start's GetIsDirOpen(i) and
	/// the neighbour's GetIsInverseOpen(i), so a one-sided opening does not link two rooms.
	/// </summary>
	void BuildCircuit( Point2D start, List<Point2D> circuit, HashSet<Point2D> visited ) {
		if( !map.ContainsKey( start ) ) return;
		if( visited.Contains( start ) ) return;
		visited.Add( start );
		circuit.Add( start );
		for( int i = 0; i < 4; i++ ) {
			Point2D dir = dirs[i];
			Point2D point = start + dir;
			if( map.ContainsKey( point ) == false ) continue;
			if( circuit.Contains( point ) ) continue;
			if( map[start].GetIsDirOpen( i ) && map[point].GetIsInverseOpen( i ) ) {
				circuit.Add( point );
				BuildCircuit( point, circuit, visited );
			}
		}
	}

	void FillOuter(Point2D start)
	{
		for( int i = 0; i < 4; i++ ) { 
			Point2D point = start + dirs[i];
			// Places endCaps[i] in each empty neighbour on a side i where the room at start is
			// open.
			if( map.ContainsKey( point ) == false && map.ContainsKey( start ) && map[start].GetIsDirOpen( i ) == true )
			{
				CreateRoom(point, endCaps[i]);
			}
		}
	}
	
	void CreateDeadEnds( Point2D start )
	{
		  
		// Tries a dead end in each of the four cells around start.
		foreach(Point2D dir in dirs )
		{
			Point2D next = dir + start;
			CreateDeadEnd(next);
		}
	}

	void CreateDeadEnd(Point2D start)
	{
		// Only an empty cell is filled. The first neighbour in dirs order whose
		// GetIsInverseOpen(i) holds decides the cap, and the return stops the loop, so a cell
		// opened onto from several sides still gets one cap.
		for( int i = 0; i < 4; i++ ) {
			Point2D point = start + dirs[i];
			if( map.ContainsKey( point ) && map.ContainsKey( start ) == false && map[point].GetIsInverseOpen( i ) ) {
				// endCaps[i] is the cap put in direction i of a room (see FillOuter); this one lies
				// in the opposite direction of point: up<->down, right<->left.
				CreateRoom( start, endCaps[i ^ 1] );
				return;
			}
		}
	}

	void GenerateOuter()
	{
		// Four lines of 10 cells cover the ring without overlap: right y -4..5, left y -5..4,
		// bottom x -4..5, top x -5..4. Each corner is therefore made exactly once.
		GenerateOuter( new Point2D( HALF_SIZE, -HALF_SIZE + 1 ), new Point2D( 0, 1 ), rightEnd );
		GenerateOuter( new Point2D( -HALF_SIZE, -HALF_SIZE ), new Point2D( 0, 1 ), leftEnd );
		GenerateOuter( new Point2D( -HALF_SIZE + 1, -HALF_SIZE ), new Point2D( 1, 0 ), botEnd );
		GenerateOuter( new Point2D( -HALF_SIZE, HALF_SIZE ), new Point2D( 1, 0 ), topEnd );
	}

	void GenerateOuter( Point2D start, Point2D dir, Room prefab )
	{
		// end is one step past the last cell. For example, start (5,-4) with dir (0,1) ends at
		// (5,6), so the loop covers y -4..5.
		Point2D end = start + dir * MAP_SIZE;
		for( Point2D point = start; point != end; point += dir ) {
			// Ring cells use the same neighbour matching as inner cells, each one seeing the ring
			// cells made before it.
			GenerateInner( point );
			outerPoints.Add( point );
		}
	}
	
	void GenerateInner()
	{
		// Covers x and y from -4 to 4, the 81 cells inside the ring. The order is x-major, so each
		// cell is checked against earlier cells and the ring.
		for( int x = -HALF_SIZE+1; x < HALF_SIZE; x++ )
		{
			for( int y = -HALF_SIZE+1; y < HALF_SIZE; y++ )
			{
				GenerateInner(new Point2D(x,y));
			}
		}
	}

	void GenerateInner( Point2D start )
	{
        // Per side, the state is None when that cell is empty, Open when that room's
        // GetIsInverseOpen(i) holds, and Close otherwise.
        TileState[] surround = new TileState[4];
        for( int i = 0; i < 4; i++ ){
            Point2D dir = dirs[i];
            Point2D point = start + dir;
            if( map.ContainsKey( point ) )
            {
                if( map[point].GetIsInverseOpen( i ) )
                {
                    surround[i] = TileState.Open;
                }
                else
                {
                    surround[i] = TileState.Close;
                }
            }
            else
            {
                surround[i] = TileState.None;
            }
        }
        
        // A candidate survives only if it is open on every Open side and shut on every Close side;
        // None sides accept anything. The i-- keeps the loop on the element that shifts into the
        // removed slot.
        List<Room> possibleValues = new List<Room>( rooms );
        for( int i = 0; i < possibleValues.Count; i++ ) {
            Room check = possibleValues[i];
            bool failed = false;
            for( int j = 0; j < 4; j++ ) {
                if( surround[j] == TileState.None )continue;
                if( surround[j] == TileState.Open ) {
                    if( check.GetIsDirOpen( j ) == false ) {
                        failed = true;
                    }
                }
                else if( surround[j] == TileState.Close ) {
                    if( check.GetIsDirOpen( j ) ) {
                        failed = true;
                    }
                }
            }
            if( failed ) {
                possibleValues.RemoveAt( i );
                i--;
            }
        }
        int count = possibleValues.Count;
        if( count > 0 )
        {
            int rand = Random.Range( 0, count );
            CreateRoom( start, possibleValues[rand] );
        }
        else
        {
        	// The cell stays empty and is recorded for the dead-end pass in StartGame.
        	Debug.LogError("No Possible tile available at " + start.x + "," + start.y);
        	errorPoints.Add(start);
        }
	}

	Room CreateRoom( Point2D point, Room prefab )
	{
		// Returns null without placing anything if the cell is taken, so the first room placed in
		// a cell stays.
		if( map.ContainsKey( point ) ) {
			return null;
		}
		// Instantiating the component clones its whole prefab. The clone is parented under this
		// Level, placed at cell*10 and named like "2,-3 : prefabName".
		Room room = Instantiate( prefab ) as Room;
		room.transform.parent = transform;
		room.transform.position = new Vector3( point.x * MAP_SIZE, 0, point.y * MAP_SIZE );
		map.Add( new Point2D( point.x, point.y ), room );
        room.name = "" + point.x + "," + point.y + " : " + prefab.name;
		return room;
	}
	
	Room OverrideRoom( Point2D point, Room prefab )
	{
		// Unlike CreateRoom, this destroys any room already in the cell and takes its place.
		if( map.ContainsKey( point ) ) {
			Destroy( map[point].gameObject );
			map.Remove( point );
		}
		Room room = Instantiate( prefab ) as Room;
		room.transform.parent = transform;
		room.transform.position = new Vector3( point.x * MAP_SIZE, 0, point.y * MAP_SIZE );
		map.Add( new Point2D( point.x, point.y ), room );
        room.name = "" + point.x + "," + point.y + " : " + prefab.name;
		return room;
	}

	Room RandomRoom()
	{
		int length = rooms.Length;
		// Uniform pick; the integer Random.Range excludes length, so every index is possible.
		return rooms[Random.Range( 0, length )];
	}
	
	void OnDrawGizmos()
	{
		// Gizmos are handled only while playing.
		if(Application.isPlaying == false) return;
		
		Color[] colors = new Color[] { Color.red, Color.blue, Color.green, Color.yellow };
		
		for(int i = 0; i < 4; i ++)
		{
			Gizmos.color = colors[i];
		}
	}
	
	void DebugArea( Point2D dir, Color color )
	{
		Gizmos.color = color;
		// Draws a radius 5 sphere on each room that passes the same wedge test CreateSpawnPoint
		// uses.
		foreach( Point2D point in map.Keys ) {
			if( IsInSpawnArea( point, dir ) ) {
				Gizmos.DrawSphere( new Vector3( point.x * MAP_SIZE, 0.0f, point.y * MAP_SIZE ), 5.0f );
			}
		}
	}
}
