using UnityEngine;

[System.Serializable]
public struct GTimer
{
    private float currentTime;
    private float targetTime;

    /// <summary>
    /// A negative target is stored as its absolute value; currentTime is clamped to that stored
    /// target, so a negative target with the default start time gives 0.
    /// </summary>
    public GTimer(float targetTime = 0, float currentTime = 0)
    {
        this.targetTime = Mathf.Abs(targetTime);
        this.currentTime = Mathf.Clamp(currentTime, 0, this.targetTime);
    }

    public float CurrentTime { 
        get
        {
            return currentTime;
        }
        set
        {
            currentTime = Mathf.Clamp(value, 0, targetTime);
        }
    }

    public float TargetTime {
        get
        {
            return targetTime;
        }
        set
        {
            targetTime = Mathf.Abs(value);
            currentTime = Mathf.Clamp(currentTime, 0, targetTime);
        }
    }

    /// <summary>
    /// Progress from 0 to 1, e.g. 2.5 of 10 gives 0.25. A zero target gives NaN, since 0/0.
    /// </summary>
    public float Lerp { 
        get
        {
            return CurrentTime / TargetTime;
        } 
        set
        {
            CurrentTime = value * TargetTime;
        }
    }

    /// <summary>
    /// Si llega al target retorna true
    /// </summary>
    public bool IncreaseToTarget(float deltaTime)
    {
        // A negative delta is not checked here, so currentTime can drop below 0; the setter's
        // clamp is bypassed.
        currentTime += deltaTime;
        if(currentTime >= targetTime)
        {
            currentTime = targetTime;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Si llega a 0 retorna true
    /// </summary>
    public bool DecreaseToZero(float deltaTime)
    {
        // A negative delta can push currentTime above targetTime, since the upper bound is not
        // enforced here.
        currentTime -= deltaTime;
        if(currentTime <= 0)
        {
            currentTime = 0;
            return true;
        }
        return false;
    }
}
