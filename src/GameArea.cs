/*
 * On Awake, each GameArea stores itself in the static GameAreas slot indexed by its SelectedArea,
 * one slot per Area value; a later instance with the same area replaces the earlier one.
 */
using UnityEngine;

public class GameArea : MonoBehaviour
{
    public Area SelectedArea;
    public enum Area
    {
        City,
        Worm
    }
    public static GameArea[] GameAreas = new GameArea[2];
    public AreaTrigger[] AreaTriggers;

    protected void Awake()
    {
        SetArea();
    }

    public void SetArea()
    {
        GameAreas[(int)SelectedArea] = this;
    }
}
