/*
 * Sets Arena.carsInGame from GameManager.playerStars, but only when the count exactly matches an
 * entry of skullNumber; otherwise carsInGame is left unchanged. The labels are written before the
 * lookup, so they show the previous value.
 */
using UnityEngine;

public class ArenaSkullManager : Singleton<ArenaSkullManager>
{
    Arena _arena;
    [SerializeField] public int[] skullNumber;
    [SerializeField] public int[] spawnNumber;
    int _skullCounter;
    int _spawnCounter;

    public void SkullManager()
    {
        _arena = Arena.Instance;
        _skullCounter = GameManager.Instance.playerStars;
        _spawnCounter = _arena.carsInGame;

        _arena.killText.text = "skulls: " + _skullCounter;
        _arena.carsInGameText.text = "cars in game: " + _spawnCounter;

        for (int i = 0; i < skullNumber.Length; i++)
        {
            if (_skullCounter == skullNumber[i])
            {
                _spawnCounter = spawnNumber[i];
                _arena.carsInGame = _spawnCounter;
                break;
            }
        }
    }
}
