/*
 * Finds objects tagged Tile and deactivates those not among UndestructableSensor's starting tiles.
 * It also moves non-tile child obstacles under the tile whose collider overlaps them.
 * OrganizeTiles refreshes the static tiles array before hiding. HideTiles alone relies on an
 * earlier GetTiles call having filled that array. OnLoadedScene waits for the end of a frame and,
 * only for the Diekar scene, keeps checking until the scene at index 1 is loaded before hiding
 * tiles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TileManager : Singleton<TileManager>
{
    
    public static GameObject[] tiles;

    public Transform tileCollidersParent;

    List<GameObject> _obstacles = new List<GameObject>();

    public IEnumerator OnLoadedScene()
    {
        yield return new WaitForEndOfFrame();
    
        // For any other loaded scene the coroutine ends without hiding anything.
        if (GameManager.LoadedGameScene == GameManager.GameScene.Diekar)
        {
            // If the second scene is not loaded yet, a new run of this coroutine is started; it
            // waits for the next end of frame and checks again.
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
        Transform child = null;
        TileCollider tileCollider = null;
        Bounds boxBounds, tileBounds;

        //Getting obstacles
        for (int i = 0; i < transform.childCount; i++)
        {
            child = transform.GetChild(i);
            if (child.tag != "Tile")
            {
                _obstacles.Add(child.gameObject);
            } 
        }

        //Adding box collider to obstacles
        foreach (var obstacle in _obstacles) {
            obstacle.AddComponent<BoxCollider>();
            
            boxBounds = obstacle.GetComponent<BoxCollider>().bounds;

            //Changing parent if intersects
            for (int j = 0; j < tileCollidersParent.childCount; j++) {
                tileCollider = tileCollidersParent.GetChild(j).GetComponent<TileCollider>();
                tileBounds = tileCollider.GetComponent<Collider>().bounds;
                // The first intersecting tile wins. An obstacle that overlaps no tile stays under
                // this transform, and its temporary collider is removed either way.
                if(tileBounds.Intersects(boxBounds))
                {
                    obstacle.transform.SetParent(tileCollider.tile.transform);
                    break;
                }
            }
            DestroyImmediate(obstacle.GetComponent<BoxCollider>());
        }

    }
    public static void HideTiles()
    {
        foreach (var t in tiles)
        {
            // If there is no UndestructableSensor instance, no tile is deactivated.
            if(Singleton<UndestructableSensor>.Instance != null && !Singleton<UndestructableSensor>.Instance.startingTiles.Contains(t))
                t.SetActive( false );
        }
    }
    
    public static void OrganizeTiles()
    {
        GetTiles();
        HideTiles();
    }

    private bool CheckXPos(float xPosition, float tileXPosition)
    {
        // The comparison is exact, so positions that differ only by rounding, such as 1 and
        // 0.9999999, do not match.
        return xPosition == tileXPosition;
    }

    private bool CheckZPos(float zPosition, float tileZPosition)
    {
        return zPosition == tileZPosition;
    }
}
