/*
 * Wraps the player's car around a rectangular area. Each constant PUpdate compares the car with
 * four border markers and, when it passes one, moves it just inside the opposite border. Height
 * shifts by the difference between the two markers, and all enemy cars are moved along with it.
 */
using UnityEngine;

public class SceneBorders : MonoBehaviour, IPUpdate
{
    public Transform Left;
    public Transform Right;
    public Transform Forward;
    public Transform Back;
    public float Offset = 10;

    protected void OnEnable()
    {
        DefaultPUpdate.AddConstantPUpdate(this);
    }

    protected void OnDisable()
    {
        DefaultPUpdate.RemoveConstantPUpdate(this);
    }

    public void PUpdate()
    {
        var car = CarScript.Instance;
        if (car== null)
            return;

        var position = car.transform.position;     
        bool process = false;
        
        if (position.z > Forward.position.z)//nabliz konec
        {
            process = true;
            // Example: with Forward z 500, Back z -500 and Offset 10, a car at z 501 lands at z
            // -490, so it does not cross Back at once and wrap straight back.
            position.z = Back.position.z + Offset;
           
            position.y +=  (Back.position.y - Forward.position.y);
        }else if (position.z < Back.position.z)//nabliz to pocatek
        {
            process = true;
            position.z = Forward.position.z - Offset;
            position.y += (Forward.position.y - Back.position.y);
        }

        if (position.x > Right.position.x)//nabliz konec
        {
            process = true;
            position.x = Left.position.x + Offset;
            position.y += (Left.position.y - Right.position.y);
        }else if (position.x < Left.position.x)//nabliz to pocatek
        {
            process = true;
            position.x = Right.position.x - Offset;
            position.y += (Right.position.y - Left.position.y);
        }
        if (process)
        {
            // Receives the old minus the new position, taken before the car moves; both axes may
            // have wrapped in the same update.
            EnemyCar.MoveAllCars(car.transform.position - position);
            car.transform.position = position;
        }
    }


   
}
