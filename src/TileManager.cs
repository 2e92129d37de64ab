using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TileManager : Singleton<TileManager>
{
    
    /// <summary>
    /// Filled by GetTiles; HideTiles needs it set first.
    /// </summary>
    public static GameObject[] tiles;

    public Transform tileCollidersParent;

    List<GameObject> _obstacles = new List<GameObject>();

    /// <summary>
    /// Waits one frame. For the Diekar scene it hides tiles once the scene at index 1 is loaded;
    /// otherwise it starts a fresh run that checks again a frame later.
    /// </summary>
    public IEnumerator OnLoadedScene()
    {
        yield return new WaitForEndOfFrame();
    
        if (GameManager.LoadedGameScene == GameManager.GameScene.Diekar)
        {
            if(SceneManager.GetSceneAt(1).isLoaded){
                HideTiles();

                StopCoroutine(OnLoadedScene());
            }
            else StartCoroutine(OnLoadedScene());
        }
    }

    public static void GetTiles()
    {
        tiles = GameObject.FindGameObjectsWithTag( "Tile" );
    }
    
    /// <summary>
    /// Non-tile children get a temporary BoxCollider so their bounds can be measured. Each one is
    /// moved under the first tile whose collider bounds intersect those bounds.
    /// </summary>
    public void ReparentObstacles()
    {
        Transform _obstacle = null;
        TileCollider _tileCollider = null;
        Bounds _boxBounds, _tileBounds;

        //Getting obstacles
        for (int i = 0; i < transform.childCount; i++)
        {
            _obstacle = transform.GetChild(i);
            if (_obstacle.tag != "Tile")
            {
                _obstacles.Add(_obstacle.gameObject);
            } 
        }

        //Adding box collider to obstacles
        foreach (var obstacle in _obstacles) {
            obstacle.AddComponent<BoxCollider>();
            
            _boxBounds = obstacle.GetComponent<BoxCollider>().bounds;

            //Changing parent if intersects
            for (int j = 0; j < tileCollidersParent.childCount; j++) {
                _tileCollider = tileCollidersParent.GetChild(j).GetComponent<TileCollider>();
                _tileBounds = _tileCollider.GetComponent<Collider>().bounds;
                if(_tileBounds.Intersects(_boxBounds))
                {
                    obstacle.transform.SetParent(_tileCollider.tile.transform);
                    break;
                }
            }
            DestroyImmediate(obstacle.GetComponent<BoxCollider>());
        }

    }
    /// <summary>
    /// Deactivates every tile except the starting ones. Does nothing while no UndestructableSensor
    /// instance exists.
    /// </summary>
    public static void HideTiles()
    {
        foreach (var t in tiles)
        {
            if(Singleton<UndestructableSensor>.Instance != null && !Singleton<UndestructableSensor>.Instance.startingTiles.Contains(t))
                t.SetActive( false );
        }
    }
    
    /// <summary>
    /// FindGameObjectsWithTag returns only active objects, so tiles that are already hidden drop
    /// out of the array.
    /// </summary>
    public static void OrganizeTiles()
    {
        GetTiles();
        HideTiles();
    }

    private bool CheckXPos(float xPosition, float tileXPosition)
    {
        return xPosition == tileXPosition;
    }

    private bool CheckZPos(float zPosition, float tileZPosition)
    {
        return zPosition == tileZPosition;
    }
}
