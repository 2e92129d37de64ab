/*
 * After a one-second delay, finds the object tagged "TileActivators", collects the tiles whose
 * activator colliders overlap this object's collider, shows those tiles and then calls
 * TileManager.OrganizeTiles. The trigger callbacks show a tile when its collider enters and hide
 * it when it exits, but only while the Diekar scene is loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UndestructableSensor : Singleton<UndestructableSensor>
{
    public Transform tileActivatorParent;
    public Collider tileActivator;
    public Collider col;
    public List<GameObject> startingTiles = new List<GameObject>();
    TileCollider tileCollider;

    public IEnumerator CheckStartingTiles() {
        yield return new WaitForSeconds(1f);

        // Clearing first keeps repeated runs from adding the same tile twice.
        startingTiles.Clear();

        tileActivatorParent = GameObject.FindGameObjectWithTag("TileActivators").transform;
        col = GetComponent<Collider>();
        for (int i = 0; i < tileActivatorParent.childCount; ++i) {
            tileActivator = tileActivatorParent.GetChild(i).gameObject.GetComponent<Collider>();
            // This is an axis-aligned bounding-box test, so boxes that touch can count even when
            // the collider shapes do not.
            if (col.bounds.Intersects(tileActivator.bounds)) {
                startingTiles.Add(tileActivator.gameObject.GetComponent<TileCollider>().tile);
                tileActivator.GetComponent<TileCollider>().ShowTile();
            }
        }

        // Runs only after every overlapping tile has been added to the list.
        TileManager.OrganizeTiles();
    }

    private void OnTriggerEnter(Collider other)
    {
        ToggleTileVisibility(other, true);
    }

    private void OnTriggerExit(Collider other)
    {
        ToggleTileVisibility(other, false);
    }

    public void ToggleTileVisibility(Collider otherCollider, bool isVisible) {
        if (GameManager.LoadedGameScene == GameManager.GameScene.Diekar) {
            // Colliders tagged "TileCollider" that lack a TileCollider component are skipped by
            // the null check below.
            if (otherCollider.tag == "TileCollider") {
                tileCollider = otherCollider.GetComponent<TileCollider>();

                if (tileCollider != null) {
                    if (isVisible) {
                        tileCollider.ShowTile();
                    }
                    else {
                        tileCollider.HideTile();
                    }
                }
            }
        }
    }
}
