/*
 * Each frame, compares the player's height with this object's height plus _offset and switches the
 * sorting orders of an optional sprite renderer and mesh renderer.
 */
using UnityEngine;

public class PlayerOrder : MonoBehaviour
{
    [SerializeField]
    private float _offset;
    [SerializeField]
    private SpriteRenderer _rend;
    [SerializeField]
    private MeshRenderer _skeleton;
    void Update()
    {
        // E.g. object at y 2 with offset 0.5: a player at 2.3 is below 2.5, so both orders become
        // 0.
        if (PlayerController.Instance.gameObject.transform.position.y < transform.position.y+_offset)
        {
            if (_rend)
            {
                _rend.sortingOrder = 0;
            }
            if(_skeleton)
            {
                _skeleton.sortingOrder =0;
            }
        }
        else
        {
            if (_rend)
            {
                _rend.sortingOrder = 1;
            }

            if(_skeleton)
            {
                _skeleton.sortingOrder =-1;
            }
        }
    }
}
