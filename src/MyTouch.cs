/*
 * Mutable copy of a Unity Touch, so touch data can be kept and edited field by field. The implicit
 * conversion lets a Touch be assigned wherever a MyTouch is expected, copying its five fields.
 */
using UnityEngine;

public class MyTouch
{
    public MyTouch()
    {
    }

    public MyTouch(
        Touch touch)
    {
        fingerId = touch.fingerId;
        position = touch.position;
        deltaPosition = touch.deltaPosition;
        deltaTime = touch.deltaTime;
        phase = touch.phase;
    }

    public static implicit operator MyTouch(Touch obj)
    {
        return new MyTouch(obj);
    }

    public int fingerId{get;set;}
    public Vector2 position{get;set;}
    public Vector2 deltaPosition{get;set;}
    public float deltaTime{get;set;}
    public TouchPhase phase{get;set;}
}
