/*
 * Builds a 16 by 16 tile floor from a comma-separated text map, one tile prefab instance per cell,
 * and each frame logs the tile coordinates of a tracked transform.
 */
using UnityEngine;

public class MapManager : ItemManager {

    public Transform carPos;
    public TextAsset txtMap;
    public GameObject[] tiles;
    private int tileSize = 30;
    private int carPosX;
    private int carPosY;

    private int HEIGHT = 16, WIDTH = 16;
    private int[,] tileId;
    private string[] rowTxt, colTxt;

    void Start () {

        tileId = new int[HEIGHT, WIDTH];
        // Rows split on newline, cells on comma; each cell indexes tiles, row i maps to world x
        // and column j to world z.
        rowTxt = txtMap.text.Split('\n');
        for (int i = 0; i < HEIGHT; i++)
        {
            colTxt = rowTxt[i].Split(',');
            for (int j = 0; j < WIDTH; j++)
            {
                int tileIndex = int.Parse(colTxt[j]);
                Vector3 tilePosition = new Vector3(i * tileSize, 0, j * tileSize);
                tileId[i, j] = tileIndex;
                GameObject tile = Instantiate(tiles[tileIndex], tilePosition, Quaternion.Euler(new Vector3(90, 0, 0)));
                tile.transform.localScale = new Vector3(tileSize, tileSize, 1);
            }
        } 
		
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Dividing by tile size and rounding picks the nearest tile, e.g. x 95 gives 3.
        carPosX = Mathf.RoundToInt(carPos.position.x / tileSize);
        carPosY = Mathf.RoundToInt(carPos.position.z / tileSize);
        Debug.Log(carPosX + "-" + carPosY);

    }
}
