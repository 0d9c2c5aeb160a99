using UnityEngine;

/// <summary>
/// Holds a slot index that Start resets to 2, so a value set before Start is overwritten.
/// </summary>
public class ButtonData : MonoBehaviour
{
    public int Position;
   
    // Use this for initialization
    void Start()
    {
        //default position 2 - in the middle
        Position = 2;
    }

    public void SetPosition(int pos)
    {
        Position = pos;
    }

    public int GetPosition()
    {
        return Position;
    }
}
