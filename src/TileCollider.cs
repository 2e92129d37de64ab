/*
 * Shows or hides the linked tile object by toggling its active state.
 */
using UnityEngine;

public class TileCollider : MonoBehaviour
{
    public GameObject tile;

    public void ShowTile()
    {
        tile.SetActive(true);
    }

    public void HideTile()
    {
        tile.SetActive(false);
    }
}
