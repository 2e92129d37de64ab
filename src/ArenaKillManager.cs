/*
 * Sets Arena.carsInGame from the kill count using two parallel arrays. killNumber holds ascending
 * thresholds and spawnNumber holds the car count for each band. The labels are written before the
 * lookup, so they show the previous carsInGame.
 */
using UnityEngine;

public class ArenaKillManager : Singleton<ArenaKillManager>
{
    Arena _arena;
    [SerializeField] public int[] killNumber;
    [SerializeField] public int[] spawnNumber;
    int _killCounter;
    int _spawnCounter;

    public void KillManager()
    {
        _arena = Arena.Instance;
        _killCounter = _arena.kills;
        _spawnCounter = _arena.carsInGame;

        _arena.killText.text = "kill: " + _killCounter;
        _arena.carsInGameText.text = "cars in game: " + _spawnCounter;

        // A kill count in the range [killNumber[i], killNumber[i+1]) takes spawnNumber[i], and
        // reaching the last index takes the last spawnNumber. For example, with killNumber
        // {0,7,14} and spawnNumber {7,10,14}, kills = 9 gives 10 and kills = 20 gives 14.
        for (int i = 0; i < killNumber.Length; i++)
        {
            if(i != killNumber.Length - 1)
            {
                if(_killCounter >= killNumber[i] && _killCounter < killNumber[i + 1])
                {
                    _spawnCounter = spawnNumber[i];
                    _arena.carsInGame = _spawnCounter;
                    break;
                }
            }

            else
            {
                _spawnCounter = spawnNumber[spawnNumber.Length - 1];
                _arena.carsInGame = _spawnCounter;
                break;
            }
        }
    }
}
