/*
 * A singleton component that only stores two integer factors.
 */
using UnityEngine;

public class HeavyMetal : Singleton<HeavyMetal>
{

    public int protectionFactor;
    public int speedFactor;

}
