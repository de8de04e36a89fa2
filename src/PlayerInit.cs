/*
 * Base for the player that holds walk and run speeds, a walkable rectangle and a scale range; it
 * maps height to scale and clamps positions to the rectangle.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerInit : MonoBehaviour
{

    [SerializeField] protected float _speed = 5;
    [SerializeField] protected float _runSpeed = 8;
    [SerializeField] protected Vector2 _minMaxX;
    [SerializeField] protected Vector2 _minMaxY;
    [SerializeField] protected Vector2 _minMaxScale;

    public float PlayerScale()
    {
        float minY = _minMaxY.x;
        float maxY = _minMaxY.y;

        // Example: a y range of (-4, 2) and a scale range of (0.6, 1) at y = -1 give nearness 0.5
        // and scale 0.8; lower positions move towards _minMaxScale.y.
        float nearness = 1 - (transform.position.y - minY) / (maxY - minY);
        return Mathf.Lerp(_minMaxScale.x, _minMaxScale.y, nearness);
    }

    protected Vector2 ConfiguireUltimatePosition(Vector2 futurePosition)
    {
        if (futurePosition.x <_minMaxX.x)
        {
            futurePosition.x = _minMaxX.x;
        }

        if (futurePosition.x > _minMaxX.y)
        {
            futurePosition.x = _minMaxX.y;
        }

        if (futurePosition.y < _minMaxY.x)
        {
            futurePosition.y = _minMaxY.x;
        }

        if (futurePosition.y > _minMaxY.y)
        {
            futurePosition.y = _minMaxY.y;
        }

        return futurePosition;
    }
}
